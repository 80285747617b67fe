/*
 * Contract for an order-item node that enumerates its children and swaps one child record for
 * another.
 */
using System.Collections.Generic;

namespace Brarovo.Plugin.Delivery.Delivery.DeliveryEditor.OrderRecords {
    internal interface IOrderItemTreeGroup {
    
        IEnumerable<OrderItemRecordBase> GetAllChildren();
        void ReplaceChild(OrderItemRecordBase oldItem, OrderItemRecordBase newItem);

    }
}
