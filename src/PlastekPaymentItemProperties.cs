/*
 * Payment properties for a Plastek card payment, keeping the card number and, when known, the last
 * requested balance. The description puts the formatted card number before the base text and trims
 * both ends, so an empty card number leaves only the base description.
 */
using System;
using Brarovo.Common.Plastek;
using Brarovo.Data;
using Brarovo.Framework.Common;
using Properties_Resources = Brarovo.Plugin.Delivery.Properties.Resources;

namespace Brarovo.Plugin.Delivery
{
    internal sealed class PlastekPaymentItemProperties : NonCashPaymentItemProperties
    {
        public string CardNumber { get; private set; }

        private readonly decimal? lastRequestedUserBalance;

        public decimal? LastRequestedUserBalance
        {
            get { return lastRequestedUserBalance; }
        }

        public PlastekPaymentItemProperties(string cardNumber, decimal lastRequestedUserBalance, bool isExternalAndProcessed, bool isPrepay)
            : base(true, isExternalAndProcessed, isPrepay)
        {
            CardNumber = cardNumber;
            this.lastRequestedUserBalance = lastRequestedUserBalance;
        }

        /// <summary>
        /// When built from a stored item, the balance stays null, which makes the validator query
        /// the card balance instead.
        /// </summary>
        public PlastekPaymentItemProperties(PlastekDeliveryPaymentItem item)
            : base(item, zeroPaymentAllowed: true)
        {
            CardNumber = item.CardNumber;
        }

        public override string GetPropertiesDescription()
        {
            var plastekDescription = !CardNumber.IsNullOrEmpty() ? string.Format(Properties_Resources.CardNumber, CardNumber) : string.Empty;
            return string.Format("{0} {1}", plastekDescription, base.GetPropertiesDescription()).Trim();
        }
    }
}
