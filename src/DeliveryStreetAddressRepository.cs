/*
 * Supplies the street list for delivery address entry, sorted by text. When delivery zones are
 * defined manually, the list holds the addresses of the non-deleted zones; otherwise it holds all
 * non-deleted streets. The single instance recomputes the zone-based list whenever delivery
 * restrictions change and the full list whenever streets change. Each update swaps in a new list
 * instead of editing the old one.
 */
namespace Brarovo.Plugin.Delivery
{
    using System.Collections.Generic;
    using System.Linq;

    using Brarovo.Data;
    using Brarovo.Framework.Data;
    using Brarovo.UI.BrdCustomers;

    /// <summary>
    /// Репозиторий адресов улиц для доставки
    /// </summary>
    public class DeliveryStreetAddressRepository : IDeliveryStreetAddressRepository
    {
        private IReadOnlyCollection<DeliveryStreetAddress> sortedAllowedStreets;

        private IReadOnlyCollection<DeliveryStreetAddress> sortedDeliveryStreetAddresses
            = new List<DeliveryStreetAddress>();

        private DeliveryStreetAddressRepository()
        {
            BrdCommonEntitiesManager.StreetsChanged += BrdCommonEntitiesManagerOnStreetsChanged;
            // Only the zone list is computed here; the full street list stays empty until the
            // first StreetsChanged event.
            UpdateAllowedStreets();
            
            EntityManager.INSTANCE.AddListener<DeliveryRestrictions>(OnDeliveryRestrictionsChanged);
        }

        /// <summary>
        /// Singleton
        /// </summary>
        public static DeliveryStreetAddressRepository Instance { get; } = new DeliveryStreetAddressRepository();

        /// <summary>
        /// Получить отсортированные адреса улиц
        /// </summary>
        public IReadOnlyCollection<DeliveryStreetAddress> GetSortedDeliveryStreetAddresses()
        {
            // A null zone list means zones are not defined manually, so the full street list is
            // returned instead.
            return sortedAllowedStreets ?? sortedDeliveryStreetAddresses;
        }

        private void OnDeliveryRestrictionsChanged(DeliveryRestrictions entity, EntityEventType eventtype)
        {
            UpdateAllowedStreets();
        }

        private void UpdateAllowedStreets()
        {
            // Each zone address becomes one entry with its street, index and houses, so an address
            // listed in two zones appears twice.
            sortedAllowedStreets = DeliveryRestrictions.Instance.ZonesMode == DeliveryRestrictionsMode.MANUALLY_DEFINED
                ? DeliveryRestrictions.Instance.DeliveryZones.Where(dz => !dz.IsDeleted)
                    .SelectMany(dz => dz.Addresses)
                    .Select(
                        b =>
                            new DeliveryStreetAddress(
                                BrdCommonEntitiesManager.Instance.GetStreetById(b.StreetId),
                                b.Index,
                                b.Houses)).OrderBy(s => s.Text)
                    .ToList()
                : null;
        }

        private void BrdCommonEntitiesManagerOnStreetsChanged()
        {
            sortedDeliveryStreetAddresses = BrdCommonEntitiesManager.Instance
                .GetAllStreets()
                .WhereNotDeleted()
                .Select(s => new DeliveryStreetAddress(s, null, null))
                .OrderBy(s => s.Text)
                .ToList();
        }
    }
}
