/*
 * Holds stop-list display rows in one BindingList that is created once, so bound grids see
 * changes.
 */
using System.ComponentModel;

namespace Brarovo.Plugin.Delivery.DeliveryStopList
{
    internal class DeliveryStopListModel
    {
        public BindingList<DeliveryStopListRecord> ListRecords { get { return listRecords; } }
        private readonly BindingList<DeliveryStopListRecord> listRecords = new BindingList<DeliveryStopListRecord>();
    }
}
