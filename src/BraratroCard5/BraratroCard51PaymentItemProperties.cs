/*
 * Holds the guest authorization data for a 5.1 non-cash payment. It is built either from ready
 * authorization data or from a delivery payment item, whose Credential and SearchScope are copied
 * into a new data object.
 */
using Brarovo.Data;
using Brarovo.Plugin.Delivery.BraratroCard5.Data;

namespace Brarovo.Plugin.Delivery.BraratroCard5
{
    /// <summary>
    /// Свойства оплаты braratroCard 5.1: данные авторизации гостя.
    /// </summary>
    internal sealed class BraratroCard51PaymentItemProperties : NonCashPaymentItemProperties
    {
        public BraratroCard51AuthorizationData AuthorizationData { get; private set; }

        public BraratroCard51PaymentItemProperties(BraratroCard51AuthorizationData authorizationData)
            : base(true, false, false)
        {
            AuthorizationData = authorizationData;
        }

        /// <summary>
        /// Zero-sum payments are accepted for items that come from a delivery payment.
        /// </summary>
        public BraratroCard51PaymentItemProperties(BraratroCard51DeliveryPaymentItem item)
            : base(item, zeroPaymentAllowed: true)
        {
            AuthorizationData = new BraratroCard51AuthorizationData { Credential = item.Credential, SearchScope = item.SearchScope };
        }
    }
}
