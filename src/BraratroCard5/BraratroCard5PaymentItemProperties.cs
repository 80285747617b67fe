/*
 * Keeps the data of a non-cash payment as JSON in the item's CustomData: the constructor parses
 * it, and GetCustomData serializes the current PaymentData back for storage.
 */
using Brarovo.Data;
using Brarovo.Plugin.Delivery.BraratroCard5.Data;
using Brarovo.Plugin.Delivery.BraratroCard5.Helpers;

namespace Brarovo.Plugin.Delivery.BraratroCard5
{
    /// <summary>
    /// Свойства оплаты braratroCard 5: данные оплаты хранятся в CustomData платежа как JSON.
    /// </summary>
    internal sealed class BraratroCard5PaymentItemProperties : NonCashPaymentItemProperties
    {
        public PaymentData PaymentData { get; private set; }

        public BraratroCard5PaymentItemProperties(ExternalApiDeliveryPaymentItem item)
            : base(item, zeroPaymentAllowed: true)
        {
            // Null or empty CustomData gives a fresh PaymentData without reaching the parser.
            PaymentData = string.IsNullOrEmpty(item.CustomData) ? new PaymentData() : item.CustomData.FromJson<PaymentData>();
        }

        public string GetCustomData()
        {
            return PaymentData.ToJson();
        }
    }
}
