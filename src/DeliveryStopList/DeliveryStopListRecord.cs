/*
 * Display row for one stop-list entry, with text fields filled in by the controller's
 * UpdateRecord.
 */
using Brarovo.UI.BrdCustomers;

namespace Brarovo.Plugin.Delivery.DeliveryStopList
{
    class DeliveryStopListRecord : BrdListRecord
    {
        public string Terminal { get; set; }

        public string Product { get; set; }

        public string Number { get; set; }

        public bool BelongsToUnactiveDeliveryTerminal { get; set; }
    }
}
