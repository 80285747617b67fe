/*
 * Interface for a history item that builds one parent-product record for a given person record.
 */
using Brarovo.Plugin.Delivery.Delivery.DeliveryEditor.OrderRecords;

namespace Brarovo.Plugin.Delivery.Delivery.DeliveryEditor.History {
    internal interface IHistoryItemDish : IHistoryItemBase {

        OrderItemParentProductRecord CreateDish(PersonRecord personRecord);

    }
}
