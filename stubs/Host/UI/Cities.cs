// Stand-in for the back-office host's city repository (Brarovo.UI.BRDCustomers.Cities.CitiesRepository):
// the cities the back-office server registered in the EntityManager, read again on Update.
using System.Collections.Generic;
using System.Linq;
using Brarovo.Data;
using Brarovo.Framework.Data;
using Brarovo.UI.Common.Repository.Extentions;

namespace Brarovo.UI.BRDCustomers.Cities
{
    public sealed class CitiesRepository : IUpdatableRepository
    {
        private List<City> cities = new List<City>();

        private CitiesRepository()
        {
            Update(true);
        }

        public static CitiesRepository Instance { get; } = new CitiesRepository();

        public List<City> NotDeletedCities => cities.Where(c => !c.Deleted).ToList();

        public bool Update(bool fullUpdate)
        {
            cities = EntityManager.INSTANCE.GetAll<City>().ToList();
            return true;
        }

        /// <summary>The delivery settings' default city, or else the first city.</summary>
        public City GetDefaultCity()
        {
            var defaultCityId = CafeSetup.INSTANCE.DeliverySettings?.DefaultCity;
            return defaultCityId.HasValue
                ? cities.FirstOrDefault(c => c.Id == defaultCityId.Value) ?? EntityManager.INSTANCE.Get<City>(defaultCityId.Value)
                : NotDeletedCities.FirstOrDefault();
        }
    }
}
