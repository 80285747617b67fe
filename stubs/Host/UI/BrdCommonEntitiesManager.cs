// Stand-in for the back-office host's cache of customers and streets (Brarovo.UI.BrdCustomers.BrdCommonEntitiesManager).
using System;
using System.Collections.Generic;
using System.Linq;
using Brarovo.Data;

namespace Brarovo.UI.BrdCustomers
{
    public class BrdCommonEntitiesManager
    {
        private readonly Dictionary<Guid, Customer> customers = new Dictionary<Guid, Customer>();

        public static BrdCommonEntitiesManager Instance { get; } = new BrdCommonEntitiesManager();

        public IEnumerable<Customer> GetAllCustomers() => customers.Values.ToList();

        public Customer GetCustomerById(Guid id) => customers.TryGetValue(id, out var customer) ? customer : null;

        public Customer TryLoadCustomerById(Guid id) => GetCustomerById(id);

        public void UpdateCustomers() { }

        internal void Add(Customer customer) => customers[customer.Id] = customer;
    }
}
