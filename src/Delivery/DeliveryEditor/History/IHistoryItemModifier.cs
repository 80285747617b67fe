/*
 * Interface for a history item that builds a modifier record under an existing parent-product
 * record, and carries a product group plus optional decimal amount bounds.
 */
using Brarovo.Data;
using Brarovo.Plugin.Delivery.Delivery.DeliveryEditor.OrderRecords;

namespace Brarovo.Plugin.Delivery.Delivery.DeliveryEditor.History {
    internal interface IHistoryItemModifier : IHistoryItemBase {

        OrderItemModifierRecord CreateModifier(OrderItemParentProductRecord parentRecord);
        ProductGroup ProductGroup { get; set; }
        decimal? MinAmount { get; set; }
        decimal? MaxAmount { get; set; }
    }
}
