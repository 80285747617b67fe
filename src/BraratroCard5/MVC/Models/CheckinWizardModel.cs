/*
 * Holds the state the check-in wizard steps share for one delivery order: the authorization
 * credential, the payment type pair, the campaign infos returned by the service, the derived
 * maximums and the sum the user enters. Two factories build it. The one for a new payment item
 * starts from the customer's phone as the credential, and the one for an existing item restores
 * the stored sum and credential. The controller writes CurrentStep as it moves, and property
 * validation dispatches on that step, so the payment check needs UpdateMaxPaymentSum to have run
 * first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Quarimex.Pos.Contracts.Data;
using DevExpress.XtraEditors.DXErrorProvider;
using Brarovo.Data;
using Brarovo.Framework.Common;
using Brarovo.Framework.Common.Currency;
using Brarovo.Framework.Data;
using Brarovo.Plugin.Delivery.BraratroCard5.Data;
using Brarovo.Plugin.Delivery.BraratroCard5.Data.Converters;
using Brarovo.Plugin.Delivery.BraratroCard5.Helpers;
using Brarovo.Plugin.Delivery.Properties;
using Brarovo.UI.Common.EditRecords;
using Brarovo.UI.BraratroCard5;

namespace Brarovo.Plugin.Delivery.BraratroCard5.MVC.Models
{
    internal sealed class CheckinWizardModel : EditRecord
    {
        private CheckinWizardStep currentStep;
        private readonly DeliveryOrderEditRecord editRecord;
        private decimal orderSum;
        private decimal customerPaymentSum;
        /// <summary>
        /// Set only by Complete, which the controller calls when Forward finds no further active
        /// step.
        /// </summary>
        public bool Completed { get; private set; }

        public CheckinWizardStep CurrentStep
        {
            get
            {
                return currentStep;
            }
            set
            {
                // Written by the controller on each step move; GetPropertyError reads it to choose
                // which validation runs.
                currentStep = value;
                Changed("CurrentStep");
            }
        }

        public BraratroCard51PaymentType BasePaymentType { get; private set; }

        public PaymentType RealPaymentType { get; private set; }

        public BraratroCard51Settings BraratroCard51Settings { get; private set; }

        public DeliveryOrderEditRecord EditRecord
        {
            get
            {
                return editRecord;
            }
        }

        public Brarovo.Plugin.Delivery.BraratroCard5.MVC.Models.AuthorizationInfo AuthorizationInfo { get; private set; }

        public ApplicableMarketingCampaignInfo[] ApplicableMarketingCampaignInfos { get; set; }

        private decimal OrderSum
        {
            get
            {
                return orderSum;
            }
            set
            {
                orderSum = value;
                Changed("OrderSum");
            }
        }

        public string OrderSumText
        {
            get
            {
                // Formats the backing field; OrderSum itself is set once in the constructor.
                return CurrencyHelper.MoneyToString(orderSum);
            }
        }

        public decimal OrderCompatibleSumAfterDiscounts { get; private set; }

        /// <summary>
        /// True only for models from CreateModelForNewPaymentItem. It decides how the payment step
        /// computes activity and whether a zero sum is allowed.
        /// </summary>
        public bool IsNewPaymentItemProperties { get; private set; }

        public decimal CustomerPaymentSum
        {
            get
            {
                return customerPaymentSum;
            }
            set
            {
                // Every assignment is rounded by the currency-specific rule before storing,
                // including the maximum copied in by SetMaxAvailableCustomerPaymentSize.
                customerPaymentSum = CurrencyHelper.CurrencySpecificMoneyRound(value, false);
                Changed("CustomerPaymentSum");
            }
        }

        /// <summary>
        /// Null until the payment step's Init calls UpdateMaxPaymentSum, which always assigns a
        /// value.
        /// </summary>
        public decimal? MaxPaymentSum { get; set; }

        public decimal? MaxBonusesSum { get; set; }

        public string MaxPaymentSumText
        {
            get
            {
                // The text stays empty when the maximum is unknown; otherwise it is the formatted
                // maximum, followed by the bonus maximum in BonusSumFormat when that exists.
                var maxPaymentSumText = string.Empty;
                if (MaxPaymentSum.HasValue)
                {
                    maxPaymentSumText += CurrencyHelper.MoneyToString(MaxPaymentSum.Value);
                    if (MaxBonusesSum.HasValue)
                    {
                        maxPaymentSumText += " " + string.Format(Resources.BonusSumFormat, CurrencyHelper.MoneyToString(MaxBonusesSum.Value, false));
                    }
                }
                return maxPaymentSumText;
            }
        }

        public BraratroCard51AuthorizationData AuthData { get; set; }

        public InitializedPayment InitializedPayment { get; set; }

        /// <summary>
        /// The shared constructor checks the required arguments, takes settings from the repository
        /// singleton, defaults authorization to the customer's phone and computes the compatible
        /// sum.
        /// </summary>
        private CheckinWizardModel(DeliveryOrderEditRecord editRecord, DeliveryPaymentItemRecord existingPayment, BraratroCard51PaymentType basePaymentType, PaymentType realPaymentType)
        {
            if (editRecord == null)
            {
                throw new ArgumentNullException("editRecord");
            }
            if (basePaymentType == null)
            {
                throw new ArgumentNullException("basePaymentType");
            }
            if (realPaymentType == null)
            {
                throw new ArgumentNullException("realPaymentType");
            }
            this.editRecord = editRecord;
            BasePaymentType = basePaymentType;
            RealPaymentType = realPaymentType;
            BraratroCard51Settings = BraratroCard51SettingsRepository.Instance.Singleton;
            Completed = false;
            AuthorizationInfo = new Brarovo.Plugin.Delivery.BraratroCard5.MVC.Models.AuthorizationInfo(editRecord);
            OrderSum = editRecord.OrderSum;
            // A negative compatible sum is raised to 0 before rounding; example: -50 becomes 0.
            OrderCompatibleSumAfterDiscounts = CurrencyHelper.CurrencySpecificMoneyRound(Math.Max(editRecord.CalculateCompatibleSum(basePaymentType), 0m), false);
        }

        /// <summary>
        /// Runs the shared constructor first, then overwrites the phone default with the stored
        /// scope and credential; the order matters because AuthorizationInfo is created there.
        /// </summary>
        private CheckinWizardModel(DeliveryOrderEditRecord editRecord, DeliveryPaymentItemRecord existingPayment, BraratroCard51PaymentType basePaymentType, PaymentType realPaymentType, decimal paymentSum, BraratroCard51PaymentItemProperties properties)
            : this(editRecord, existingPayment, basePaymentType, realPaymentType)
        {
            if (properties == null)
            {
                throw new ArgumentNullException("properties");
            }
            // The stored sum goes through the rounding setter.
            CustomerPaymentSum = paymentSum;
            AuthorizationInfo.AuthorizationType = properties.AuthorizationData.SearchScope;
            AuthorizationInfo.AuthorizationCode = properties.AuthorizationData.Credential;
            IsNewPaymentItemProperties = false;
        }

        public static CheckinWizardModel CreateModelForNewPaymentItem(DeliveryOrderEditRecord editRecord, DeliveryPaymentItemRecord existingPayment, BraratroCard51PaymentType nonCashPaymentType, PaymentType realPaymentType)
        {
            CheckinWizardModel checkinWizardModel = new CheckinWizardModel(editRecord, existingPayment, nonCashPaymentType, realPaymentType);
            checkinWizardModel.IsNewPaymentItemProperties = true;
            return checkinWizardModel;
        }

        public static CheckinWizardModel CreateModelForExistingPaymentItem(DeliveryOrderEditRecord editRecord, DeliveryPaymentItemRecord existingPayment, BraratroCard51PaymentType nonCashPaymentType, PaymentType realPaymentType, decimal braratroNetFullPaymentSize, BraratroCard51PaymentItemProperties properties)
        {
            return new CheckinWizardModel(editRecord, existingPayment, nonCashPaymentType, realPaymentType, braratroNetFullPaymentSize, properties);
        }

        internal void Complete()
        {
            Completed = true;
        }

        public void UpdateMaxPaymentSum()
        {
            // GetMaxPaymentSum receives the infos as stored, null included; its result is always
            // wrapped, so MaxPaymentSum is non-null after this call.
            MaxPaymentSum = new decimal?(Brarovo.Plugin.Delivery.BraratroCard5.Helpers.BraratroCard5Helper.GetMaxPaymentSum(ApplicableMarketingCampaignInfos));
        }

        public void UpdateMaxBonusesSum()
        {
            MaxBonusesSum = TryGetMaxBonusesSum(ApplicableMarketingCampaignInfos);
        }

        private static decimal? TryGetMaxBonusesSum(ApplicableMarketingCampaignInfo[] applicableMarketingCampaignInfos)
        {
            // Returns null when the infos are null or when none of them has program type 1 with a
            // payment limit and a non-empty wallet id.
            if (applicableMarketingCampaignInfos == null || !applicableMarketingCampaignInfos.Any((applicableMarketingCampaignInfo) => applicableMarketingCampaignInfo.ProgramType == (ProgramType)1 && applicableMarketingCampaignInfo.PaymentLimit != null && applicableMarketingCampaignInfo.WalletId != Guid.Empty))
            {
                return null;
            }
            else
            {
                // The sum then runs over the wallets of every info, not only the qualifying ones,
                // keeping wallets with that program type and a positive maximum.
                var source = from info in applicableMarketingCampaignInfos
                             from wallet in info.WalletInfos
                             where wallet.ProgramType == (ProgramType)1 && wallet.PaymentLimit != null && wallet.PaymentLimit.MaxSum > 0m
                             select wallet;
                return source.Sum(info => {
                    decimal paymentLimitSum = info.PaymentLimit.MaxSum;
                    // An exchange rate above 1 multiplies the wallet maximum; a null, zero,
                    // negative or 1 rate uses a factor of 1. Example: a wallet with MaxSum 100 and
                    // rate 3 plus one with MaxSum 50 and no rate give 300 + 50 = 350.
                    int? exchangeRate = !(info.ExchangeRate.GetValueOrDefault() > 1 & info.ExchangeRate.HasValue) ? new int?(1) : info.ExchangeRate;
                    decimal? num = exchangeRate.HasValue ? new decimal?((decimal)exchangeRate.GetValueOrDefault()) : new decimal?();
                    if (!num.HasValue)
                    {
                        return null;
                    }
                    return paymentLimitSum * num.GetValueOrDefault();
                });
            }
        }

        /// <summary>
        /// This is the base record's validation hook, dispatched on the step the controller set;
        /// any other step value throws.
        /// </summary>
        public override void GetPropertyError(string propertyName, ErrorInfo info)
        {
            switch (CurrentStep)
            {
                case CheckinWizardStep.Authorization:
                    ValidateAutorization(propertyName, info);
                    break;
                case CheckinWizardStep.Payment:
                    ValidatePayment(propertyName, info);
                    break;
                default:
                    throw new ArgumentOutOfRangeException("CurrentStep", CurrentStep, string.Format("Unexpected step: {0}", CurrentStep));
            }
        }

        private void ValidateAutorization(string propertyName, ErrorInfo info)
        {
            // Only the AuthorizationInfo property is checked, and only for a null, empty or
            // whitespace code.
            if ("AuthorizationInfo" == propertyName && string.IsNullOrWhiteSpace(AuthorizationInfo.AuthorizationCode))
            {
                info.ErrorType = ErrorType.Critical;
                info.ErrorText = Resources.AuthorizationCodeIsEmpty;
            }
        }

        private void ValidatePayment(string propertyName, ErrorInfo info)
        {
            if ("CustomerPaymentSum" != propertyName)
            {
                return;
            }
            decimal? maxPaymentSum = MaxPaymentSum;
            // Payment validation needs the payment step's Init to have computed the maximum;
            // otherwise it throws.
            if (maxPaymentSum == null)
            {
                throw new InvalidOperationException("MaxPaymentSum is not defined.");
            }
            // Example: a sum of 350 against a maximum of 300 is a critical error, while 300
            // passes.
            if (CustomerPaymentSum > maxPaymentSum)
            {
                info.ErrorType = ErrorType.Critical;
                info.ErrorText = Resources.CustomerBonusPaymentSumIsTooLarge;
            }
        }
    }

    public sealed class AuthorizationInfo
    {
        public string Name { get; private set; }

        public string MainPhone { get; private set; }

        public BraratroCard51SearchScope AuthorizationType { get; set; }

        public string AuthorizationCode { get; set; }

        /// <summary>
        /// Starts with the customer's phone as both the main phone and the credential, searched by
        /// phone; a missing phone leaves both null.
        /// </summary>
        internal AuthorizationInfo(DeliveryOrderEditRecord editRecord)
        {
            if (editRecord == null)
            {
                throw new ArgumentNullException("editRecord");
            }
            Name = editRecord.CustomerName;
            MainPhone = ((editRecord.CustomerPhone == null) ? null : editRecord.CustomerPhone.Value);
            AuthorizationCode = MainPhone;
            AuthorizationType = BraratroCard51SearchScope.Phone;
        }
    }
}
