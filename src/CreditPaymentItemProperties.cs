/*
 * Holds the counteragent of a credit payment item and renders it as a description: the formatted
 * counteragent name and auth card slip, then the base description, with trailing blanks trimmed.
 */
using Brarovo.Data;

namespace Brarovo.Plugin.Delivery
{
    internal class CreditPaymentItemProperties : DeliveryPaymentItemProperties
    {
        public User Counteragent { get; private set; }

        public CreditPaymentItemProperties(CreditDeliveryPaymentItem paymentItem)
            : base(paymentItem.IsExternal && paymentItem.IsProcessedExternally, paymentItem.IsPrepay)
        {
            Counteragent = paymentItem.Counteragent;
        }

        public CreditPaymentItemProperties(User counteragent)
        {
            Counteragent = counteragent;
        }

        public override string GetPropertiesDescription()
        {
            return string.Format("{0}. {1}", 
                string.Format(Properties.Resources.CreditCounteragentNameFormat, Counteragent.NameLocal, Counteragent.AuthCard != null ? Counteragent.AuthCard.Slip : string.Empty), 
                base.GetPropertiesDescription()).TrimEnd();
        }
    }
}
