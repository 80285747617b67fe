/*
 * Holds the editable values of one non-cash payment (card number and amount) next to fixed exact
 * and maximum sums, and checks them for an edit form. Each setter raises a change notice only when
 * the value really differs. GetPropertyError is asked per property name and marks a bad value as
 * critical.
 */
using DevExpress.XtraEditors.DXErrorProvider;
using Brarovo.Data;
using Brarovo.Framework.Common;
using Brarovo.UI.Common.EditRecords;

namespace Brarovo.Plugin.Delivery
{
    internal class PlastekCashPaymentTypePropertiesModel : EditRecord
    {
        private NonCashPaymentType paymentType;
        /// <summary>
        /// Only used to build Header; the editable PaymentType can change independently of it.
        /// </summary>
        private readonly PaymentType realPaymentType;
        private string cardNumber;
        private decimal sumToPay;
        private readonly decimal exactSum;
        private readonly decimal maxAvailableSum;

        /// <summary>
        /// SumToPay starts at zero and CardNumber at null, so a new model shows a card number error
        /// until one is entered.
        /// </summary>
        public PlastekCashPaymentTypePropertiesModel(
            NonCashPaymentType paymentType,
            PaymentType realPaymentType,
            decimal exactSum,
            decimal maxAvailableSum)
        {
            this.paymentType = paymentType;
            this.realPaymentType = realPaymentType;
            this.exactSum = exactSum;
            this.maxAvailableSum = maxAvailableSum;
        }

        public NonCashPaymentType PaymentType
        {
            get { return paymentType; }
            set
            {
                // The static Equals compares by Equals and copes with null on either side, so
                // assigning the same type raises no change notice.
                if (!Equals(paymentType, value))
                {
                    paymentType = value;
                    Changed("PaymentType");
                }
            }
        }

        public string CardNumber
        {
            get { return cardNumber; }
            set
            {
                if (cardNumber != value)
                {
                    cardNumber = value;
                    Changed("CardNumber");
                }
            }

        }

        public decimal SumToPay
        {
            get { return sumToPay; }
            set
            {
                if (sumToPay != value)
                {
                    sumToPay = value;
                    Changed("SumToPay");
                }
            }
        }

        public decimal ExactSum
        {
            get { return exactSum; }
        }

        public decimal MaxAvailableSum
        {
            get { return maxAvailableSum; }
        }

        public string Header
        {
            get { return string.Format(Properties.Resources.PaymentTypeFormat, realPaymentType.NameLocal); }
        }

        public override void GetPropertyError(string propertyName, ErrorInfo info)
        {
            if (propertyName == "CardNumber")
            {
                // Null, empty or blank card numbers are all rejected as critical.
                if (CardNumber.IsNullOrWhiteSpace())
                {
                    info.ErrorType = ErrorType.Critical;
                    info.ErrorText = Properties.Resources.InputCardNumber;
                }
            }
            else if (propertyName == "SumToPay")
            {
                // Valid range is zero to MaxAvailableSum inclusive: with a maximum of 500, both 0
                // and 500 pass, 500.01 fails. ExactSum is not part of the check.
                if (SumToPay < 0)
                {
                    info.ErrorType = ErrorType.Critical;
                    info.ErrorText = Properties.Resources.PaymentSumCannotBeLessThanZero;
                }
                else if (SumToPay > MaxAvailableSum)
                {
                    info.ErrorType = ErrorType.Critical;
                    // The message shows the limit so the user knows the allowed maximum.
                    info.ErrorText = string.Format(Properties.Resources.PaymentSumCannotExceedValueFormat,
                        MaxAvailableSum);
                }
            }
        }
    }
}
