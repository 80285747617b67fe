/*
 * Holds the state of the braratroNet wizard and raises change notifications for bound views. The
 * constructor defaults the lookup to the order's phone. The controller's steps then fill gifts and
 * discounts through ApplyCampaigns, set the maximum and entered sums, store the payment properties
 * and finally call Complete. Derived texts, such as the discount total and the free-products hint,
 * are refreshed by explicit Changed calls when their inputs change.
 */
using System;
using System.ComponentModel;
using System.Linq;
using braratroNet.Service.Contracts.Front.Data;
using Brarovo.Data;
using Brarovo.Framework.Common.Currency;
using Brarovo.Framework.Data;
using Brarovo.Plugin.Delivery.IikoNet;
using Brarovo.Plugin.Delivery.Properties;
using Brarovo.UI.Common.EditRecords;
using BraratroNetExternalIdType = braratroNet.Service.Contracts.Front.Data.BraratroNetExternalIdType;

namespace Brarovo.Plugin.Delivery.BraratroNet
{
    /// <summary>
    /// Состояние визарда braratroNet: авторизация гостя, подарки и скидки акций, сумма оплаты.
    /// </summary>
    internal sealed class BraratroNetWizardModel : EditRecord
    {
        private BraratroNetWizardStep currentStep;
        private decimal customerPaymentSum;
        private decimal? maxPaymentSum;

        public BraratroNetWizardModel(DeliveryOrderEditRecord editRecord, NonCashPaymentType basePaymentType, PaymentType realPaymentType)
        {
            if (editRecord == null) { throw new ArgumentNullException(nameof(editRecord)); }
            if (basePaymentType == null) { throw new ArgumentNullException(nameof(basePaymentType)); }
            if (realPaymentType == null) { throw new ArgumentNullException(nameof(realPaymentType)); }
            EditRecord = editRecord;
            BasePaymentType = basePaymentType;
            RealPaymentType = realPaymentType;
            // По умолчанию гость ищется по телефону заказа.
            CustomerAuthorizationInfo = new WizardCustomerAuthorizationInfo(editRecord);
            CustomerAuthorizationInfo.AuthorizationType = BraratroNetExternalIdType.Phone;
            CustomerAuthorizationInfo.AuthorizationCode = CustomerAuthorizationInfo.CustomerPhone;
            // Any change to the gift list refreshes the hint text. BindingList reports edits
            // inside an item only when that item raises property-change events.
            FreeProducts.ListChanged += (sender, e) => Changed(nameof(FreeProductsNotSelectedText));
        }

        public bool Completed { get; private set; }

        public BraratroNetWizardStep CurrentStep
        {
            get { return currentStep; }
            set
            {
                currentStep = value;
                // Raised on every set, even when the value is the same.
                Changed(nameof(CurrentStep));
            }
        }

        public DeliveryOrderEditRecord EditRecord { get; }

        /// <summary>
        /// Тип оплаты braratroNet, по которому находятся настройки сервиса.
        /// </summary>
        public NonCashPaymentType BasePaymentType { get; }

        public PaymentType RealPaymentType { get; }

        public WizardCustomerAuthorizationInfo CustomerAuthorizationInfo { get; }

        /// <summary>
        /// Вид идентификатора гостя, как его понимает служба операций.
        /// </summary>
        public Data.BraratroNetExternalIdType ExternalIdType
        {
            // Phone maps to PhoneNumber and SourceKey to None. ServerCard and Barcode fall through
            // to MagnetCardNumber.
            get
            {
                switch (CustomerAuthorizationInfo.AuthorizationType)
                {
                    case BraratroNetExternalIdType.Phone:
                        return Data.BraratroNetExternalIdType.PhoneNumber;
                    case BraratroNetExternalIdType.SourceKey:
                        return Data.BraratroNetExternalIdType.None;
                    default:
                        // Карта сервера и штрихкод карты: номер карты.
                        return Data.BraratroNetExternalIdType.MagnetCardNumber;
                }
            }
        }

        public BindingList<BraratroNetFreeProductModel> FreeProducts { get; } = new BindingList<BraratroNetFreeProductModel>();

        public BindingList<IikoNetMarketingDiscountModel> Discounts { get; } = new BindingList<IikoNetMarketingDiscountModel>();

        /// <summary>
        /// Computed again on every read. It raises no notification of its own, so ApplyCampaigns
        /// notifies TotalDiscountText.
        /// </summary>
        public decimal TotalDiscount => Discounts.Sum(d => d.TotalDiscount);

        public string TotalDiscountText => TotalDiscount.MoneyToString();

        public string OrderSumText => EditRecord.OrderSum.MoneyToString();

        /// <summary>
        /// Empty once any gift has a positive amount; otherwise the hint is shown.
        /// </summary>
        public string FreeProductsNotSelectedText =>
            FreeProducts.Any(p => p.Amount > 0) ? string.Empty : Resources.BraratroNetFreeProductsNotSelected;

        /// <summary>
        /// Часть заказа, которую можно оплатить через braratroNet: совместимые позиции за вычетом скидок акций.
        /// </summary>
        public decimal OrderSumAvailableToBraratroNet => Math.Max(EditRecord.CalculateCompatibleSum(RealPaymentType) - TotalDiscount, 0m);

        public decimal CustomerPaymentSum
        {
            get { return customerPaymentSum; }
            set
            {
                // Rounded by the currency rules on set, so the stored value can differ from the
                // typed one. The payment step compares the rounded value with the maximum.
                customerPaymentSum = value.CurrencySpecificMoneyRound();
                Changed(nameof(CustomerPaymentSum));
            }
        }

        public decimal? MaxPaymentSum
        {
            get { return maxPaymentSum; }
            set
            {
                maxPaymentSum = value;
                // Notifies only MaxPaymentSumText, not MaxPaymentSum itself.
                Changed(nameof(MaxPaymentSumText));
            }
        }

        /// <summary>
        /// Empty until a maximum has been fetched.
        /// </summary>
        public string MaxPaymentSumText => MaxPaymentSum.HasValue ? MaxPaymentSum.Value.MoneyToString() : string.Empty;

        /// <summary>
        /// Свойства оплаты, выбранной в визарде.
        /// </summary>
        public BraratroNetPaymentItemProperties PaymentItemProperties { get; set; }

        /// <summary>
        /// Заполняет подарки и скидки акций из ответа сервиса; подарок, которого нет в номенклатуре, пропускается.
        /// </summary>
        internal void ApplyCampaigns(BraratroNetCardInfo cardInfo)
        {
            // Clearing first makes a repeated authorization replace the earlier results rather
            // than add to them.
            FreeProducts.Clear();
            Discounts.Clear();
            foreach (var code in cardInfo.FreeProductCodes)
            {
                // Gifts are matched by product Num among non-deleted products. When several match,
                // the first one returned wins.
                var product = EntityManager.INSTANCE.GetAllNotDeleted<Product>(p => p.Num == code).FirstOrDefault();
                if (product != null)
                {
                    FreeProducts.Add(new BraratroNetFreeProductModel(product, null));
                }
            }
            foreach (var campaign in cardInfo.DiscountMarketingCampaigns)
            {
                Discounts.Add(new IikoNetMarketingDiscountModel(campaign));
            }
            // Only the discount total text is notified here. The gift hint follows through
            // ListChanged.
            Changed(nameof(TotalDiscountText));
        }

        internal void Complete()
        {
            // Set by the controller when Forward finds no active step after the current one.
            Completed = true;
        }
    }
}
