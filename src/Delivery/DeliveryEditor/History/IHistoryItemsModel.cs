/*
 * Exposes an enumeration of history items through a single read-only property.
 */
using System.Collections.Generic;

namespace Brarovo.Plugin.Delivery.Delivery.DeliveryEditor.History {
    internal interface IHistoryItemsModel {

        IEnumerable<IHistoryItemBase> Items { get; }

    }
}
