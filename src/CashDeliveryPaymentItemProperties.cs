/*
 * Properties of a cash payment item; the base gets the prepay flag and whether the item is both
 * external and processed externally.
 */
using Brarovo.Data;

namespace Brarovo.Plugin.Delivery
{
    internal sealed class CashDeliveryPaymentItemProperties : DeliveryPaymentItemProperties
    {
        public CashDeliveryPaymentItemProperties(CashDeliveryPaymentItem item)
            : base(item.IsExternal && item.IsProcessedExternally, item.IsPrepay)
        {
        }
    }
}
