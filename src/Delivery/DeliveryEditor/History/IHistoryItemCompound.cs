/*
 * Interface for a history item that expands into a sequence of order item records for a given
 * person record.
 */
using System.Collections.Generic;
using Brarovo.Plugin.Delivery.Delivery.DeliveryEditor.OrderRecords;

namespace Brarovo.Plugin.Delivery.Delivery.DeliveryEditor.History {
    internal interface IHistoryItemCompound : IHistoryItemBase {

        IEnumerable<OrderItemRecordBase> CreateCompound(PersonRecord personRecord);

    }
}
