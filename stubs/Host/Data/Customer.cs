// Stand-in for the back-office host's customer entity (Brarovo.Data.Customer).
using System;
using System.Collections.Generic;

namespace Brarovo.Data
{
    public class Customer : Entity
    {
        public Customer() { }

        public Customer(Guid id) : base(id) { }

        public string Name { get; set; }

        public string Surname { get; set; }

        public string Nick { get; set; }

        public string Comment { get; set; }

        public string CardNumber { get; set; }

        public override string ToString() => (Name + " " + Surname).Trim();
    }
}
