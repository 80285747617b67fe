/*
 * Properties of a card payment item: the card number and custom data copied from it, with the base
 * told that a zero payment is not allowed.
 */
using Brarovo.Data;

namespace Brarovo.Plugin.Delivery
{
    internal sealed class CardPaymentItemProperties : NonCashPaymentItemProperties
    {
        public string CardNumber { get; private set; }

        public string CustomData { get; private set; }

        public CardPaymentItemProperties(CardDeliveryPaymentItem item)
            : base(item, zeroPaymentAllowed: false)
        {
            CardNumber = item.CardNumber;
            CustomData = item.CustomData;
        }
    }
}
