/*
 * Maps cached stop-list entities from the repository onto display records. The terminal and
 * product names are copied, and the balance is turned into text.
 */
using Brarovo.Data;
using Brarovo.Plugin.Delivery.Properties;
using Brarovo.UI.BrdCustomers;
using Brarovo.UI.Common.Controllers;

namespace Brarovo.Plugin.Delivery.DeliveryStopList
{
    class DeliveryStopListController : CachedEntityRepositoryController<DeliveryStopListItem, DeliveryStopListRecord>, IBrdController
    {
        public DeliveryStopListController(StopListRepository repository) : base(repository)
        {
        }

        protected override void UpdateRecord(DeliveryStopListRecord updatedListRecord, DeliveryStopListItem entity)
        {
            updatedListRecord.Id = entity.Id;
            updatedListRecord.Revision = entity.Revision;

            updatedListRecord.Terminal = entity.DeliveryTerminal.Name;
            updatedListRecord.Product = entity.Product.NameLocal;
            // A positive balance shows with two decimals, for example 3.5 becomes "3.50". A zero
            // or negative balance shows the in-stop-list resource text instead.
            updatedListRecord.Number = entity.Balance > 0 ? entity.Balance.ToString("n2") : Resources.InStopList;
            updatedListRecord.IsDeleted = entity.Deleted;
            // The row is flagged when its terminal is deleted or not registered.
            updatedListRecord.BelongsToUnactiveDeliveryTerminal = entity.DeliveryTerminal.Deleted || !entity.DeliveryTerminal.Registered;
        }
    }
}
