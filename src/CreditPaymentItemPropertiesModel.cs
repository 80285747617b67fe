/*
 * Editable record behind the counteragent dialog, holding the credit payment type and the chosen
 * counteragent. Each setter calls Changed only when the new value differs by Equals, so assigning
 * the same value raises nothing. Header supplies a fixed dialog title, and validation marks a null
 * counteragent as a critical error.
 */
using DevExpress.XtraEditors.DXErrorProvider;
using Brarovo.Data;
using Brarovo.UI.Common.EditRecords;
using Brarovo.Plugin.Delivery.Properties;

namespace Brarovo.Plugin.Delivery
{
    internal class CreditPaymentItemPropertiesModel : EditRecord
    {
        private CreditPaymentType paymentType;

        private User counteragent;

        public CreditPaymentItemPropertiesModel(CreditPaymentType paymentType)
        {
            this.paymentType = paymentType;
        }

        public CreditPaymentType PaymentType
        {
            get { return paymentType; }
            set
            {
                if (!Equals(paymentType, value))
                {
                    paymentType = value;
                    Changed();
                }
            }
        }

        public User Counteragent
        {
            get { return counteragent; }
            set
            {
                if (!Equals(counteragent, value))
                {
                    counteragent = value;
                    Changed();
                }
            }
        }

        public string Header
        {
            get { return Resources.CreditChooseCounteragent; }
        }

        public override void GetPropertyError(string propertyName, ErrorInfo info)
        {
            // Only the Counteragent property is checked; for any other property name, info is left
            // untouched, so no error is reported.
            if (nameof(Counteragent) == propertyName && Counteragent == null)
            {
                info.ErrorType = ErrorType.Critical;
                info.ErrorText = Resources.InputCounteragent;
            }
        }
    }
}
