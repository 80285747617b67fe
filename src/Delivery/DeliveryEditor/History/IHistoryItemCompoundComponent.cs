/*
 * Interface for a history item that builds a single parent-product record as a component for a
 * given person record.
 */
using Brarovo.Plugin.Delivery.Delivery.DeliveryEditor.OrderRecords;

namespace Brarovo.Plugin.Delivery.Delivery.DeliveryEditor.History {
    internal interface IHistoryItemCompoundComponent : IHistoryItemBase {

        OrderItemParentProductRecord CreateComponent(PersonRecord personRecord);

    }
}
