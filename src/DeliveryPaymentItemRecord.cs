namespace Brarovo.Plugin.Delivery {
    using Data;
    using DevExpress.XtraEditors.DXErrorProvider;
    using Framework.Common;
    using Framework.Data;
    using Plugin.Delivery;
    using Properties;
    using PluginInterfaces.LocalPluginCommands;
    using System;
    using System.Linq;
    using UI.Common.EditRecords;

    /// <summary>
    /// Запись об оплате.
    /// </summary>
    internal class DeliveryPaymentItemRecord : EditRecord {
        /// <summary>
        /// The protected constructor leaves deliveryOrderEditRecord null. GetPropertyError
        /// dereferences it, so such instances must not be validated.
        /// </summary>
        protected DeliveryPaymentItemRecord() {
        }

        /// <summary>
        /// A new record starts with a fresh Id, a zero sum and IsPreliminary true. With no
        /// PaymentType it counts as empty.
        /// </summary>
        public DeliveryPaymentItemRecord(DeliveryOrderEditRecord deliveryOrderEditRecord) {
            id = Guid.NewGuid();
            sum = decimal.Zero;
            isPrepay = false;
            isPreliminary = true;
            isExternal = false;
            isProcessedExternally = false;
            isFiscalizedExternally = false;
            this.deliveryOrderEditRecord = deliveryOrderEditRecord;
        }

        public DeliveryPaymentItemRecord(PaymentType paymentType, DeliveryOrderEditRecord deliveryOrderEditRecord)
            : this(deliveryOrderEditRecord) {
            this.paymentType = paymentType;
        }

        /// <summary>
        /// Wraps an existing item and keeps it as SourceItem, so Create later updates that item
        /// instead of building a new one.
        /// </summary>
        public DeliveryPaymentItemRecord(DeliveryPaymentItem paymentItem, DeliveryOrderEditRecord deliveryOrderEditRecord) {
            id = paymentItem.Id;
            paymentType = paymentItem.PaymentType;
            sum = paymentItem.Sum;
            isPrepay = paymentItem.IsPrepay;
            isPreliminary = paymentItem.IsPreliminary;
            isExternal = paymentItem.IsExternal;
            isProcessedExternally = paymentItem.IsProcessedExternally;
            isFiscalizedExternally = paymentItem.IsFiscalizedExternally;
            sourceItem = paymentItem;
            this.deliveryOrderEditRecord = deliveryOrderEditRecord;
            CreateProperties(paymentItem);
        }

        /// <summary>
        /// The order of the checks matters. Plastek is tested before the general card class and the
        /// more specific classes before the general ones, so a derived item gets its own
        /// properties.
        /// </summary>
        private void CreateProperties(DeliveryPaymentItem paymentItem) {
            // The cash branch has no return, but no later check matches a cash item, so the cash
            // properties stay.
            if (paymentItem  is CashDeliveryPaymentItem) {
                Properties = new CashDeliveryPaymentItemProperties(paymentItem as CashDeliveryPaymentItem);
            }
            if (paymentItem is BraratroNetDeliveryPaymentItem) {
                Properties = null; // От этого способа оплаты уже все отказались
                return;
            }
            if (paymentItem is PlastekDeliveryPaymentItem) {
                Properties = new PlastekPaymentItemProperties(paymentItem as PlastekDeliveryPaymentItem);
                return;
            }
            if (paymentItem is CardDeliveryPaymentItem) {
                Properties = new CardPaymentItemProperties(paymentItem as CardDeliveryPaymentItem);
                return;
            }           
            if (paymentItem is CreditDeliveryPaymentItem) {
                Properties = new CreditPaymentItemProperties(paymentItem as CreditDeliveryPaymentItem);
                return;
            }           
            if (paymentItem is WriteoffDeliveryPaymentItem) {
                Properties = new WriteoffPaymentItemProperties(paymentItem as WriteoffDeliveryPaymentItem);
                return;
            }
            if (paymentItem is VoucherDeliveryPaymentItem) {
                Properties = new VoucherPaymentItemProperties(paymentItem as VoucherDeliveryPaymentItem);
                return;
            }
            // ExternalApi items get BraratroCard5 properties only when the payment type says
            // BraratroCard5. Other ExternalApi items keep null Properties.
            if (paymentItem is ExternalApiDeliveryPaymentItem && paymentItem.PaymentType.IsBraratroCard5()) {
                Properties = new BraratroCard5.BraratroCard5PaymentItemProperties(paymentItem as ExternalApiDeliveryPaymentItem);
                return;
            }
            if (paymentItem is BraratroCard51DeliveryPaymentItem) {
                Properties = new BraratroCard5.BraratroCard51PaymentItemProperties(paymentItem as BraratroCard51DeliveryPaymentItem);
            }
        }

        /// <summary>
        /// Id записи об оплате
        /// </summary>
        public Guid Id {
            get { return id; }
            set {
                id = value;
                Changed(nameof(Id));
            }
        }

        /// <summary>
        /// Тип оплаты
        /// </summary>
        public PaymentType PaymentType {
            get { return paymentType; }
            set {
                paymentType = value;
                Changed(nameof(PaymentType));
            }
        }

        /// <summary>
        ///  Тип оплаты
        /// </summary>
        public PaymentType BasePaymentType => paymentType != null ? paymentType.GetBaseType() : null;

        /// <summary>
        /// Дополнительная информация об способе оплаты
        /// </summary>
        public string PropertiesText {
            get { return propertiesText; }
            set {
                propertiesText = value;
                Changed(nameof(PropertiesText));
            }
        }

        /// <summary>
        /// Сумма
        /// </summary>
        public decimal Sum {
            get {
                return sum;
            }
            set {
                // Changed fires only on a real change, unlike the other setters, which fire even
                // when the value is the same.
                if (value != sum) {
                    sum = value;
                    Changed(nameof(Sum));
                }
            }
        }

        /// <summary>
        /// <code>>true</code> если является предоплатой
        /// </summary>
        public bool IsPrepay {
            get { return isPrepay; }
            set {
                isPrepay = value;
                Changed(nameof(IsPrepay));
            }
        }

        /// <summary>
        /// <code>true</code> если предварительная
        /// </summary>
        public bool IsPreliminary {
            get { return isPreliminary; }
            set {
                isPreliminary = value;
                Changed(nameof(IsPreliminary));
            }
        }

        /// <summary>
        /// <code>>true</code> если является внешним
        /// </summary>
        public bool IsExternal {
            get { return isExternal; }
            set {
                isExternal = value;
                Changed(nameof(IsExternal));
            }
        }

        /// <summary>
        /// <code>true</code> если является внешним и обработан во внешней системе
        /// </summary>
        public bool IsProcessedExternally {
            get { return isProcessedExternally; }
            set {
                isProcessedExternally = value;
                Changed(nameof(IsProcessedExternally));
            }
        }

        /// <summary>
        /// <code>true</code> if the payment item was processed externally and orders was fiscalized.
        /// </summary>
        public bool IsFiscalizedExternally {
            get { return isFiscalizedExternally; }
            set {
                isFiscalizedExternally = value;
                Changed(nameof(IsFiscalizedExternally));
            }
        }

        /// <summary>
        /// Вспомогательные поля для разных типов оплаты
        /// </summary>
        public DeliveryPaymentItemProperties Properties {
            get {
                return properties;
            }
            set {
                properties = value;
                // Setting Properties also refreshes PropertiesText, so the text always matches the
                // current properties.
                PropertiesText = properties != null ? properties.GetPropertiesDescription() : string.Empty;
            }
        }

        /// <summary>
        /// Запись только для чтения. Например, запись для внешнего способа оплаты
        /// </summary>
        public bool IsReadOnly => IsExternal || IsPrepay || IsExternalApiPaymentItem();

        /// <summary>
        /// Способ оплаты - не инициализирован
        /// </summary>
        public bool IsEmpty => PaymentType == null;

        /// <summary>
        /// Элемент из фронта
        /// </summary>
        public DeliveryPaymentItem SourceItem => sourceItem;

        /// <summary>
        /// Зачистка данных об способе оплаты
        /// </summary>
        public void ClearPaymentItemData() {
            // When the link to the source item is dropped, the record also gets a new Id, so
            // Create builds a new item instead of touching the old one. Assigning to the fields
            // directly raises no change notifications.
            if (sourceItem != null) {
                sourceItem = null;
                id = Guid.NewGuid();
            }
            properties = null;
            propertiesText = string.Empty;
        }

        /// <summary>
        /// Наличные
        /// </summary>
        public bool IsCashPaymentItem() => BasePaymentType is CashPaymentType;

        /// <summary>
        /// Проверка типа оплаты на карта. Отличается от <see cref="IsBraratroNetPaymentItem()"/> и <see cref="IsPlastekPaymentItem()"/>
        /// </summary>
        /// <returns>true если карта, false в противном случае</returns>
        public bool IsSimpleCardPaymentItem() {
            var nonCashPaymentType = BasePaymentType as NonCashPaymentType;
            return nonCashPaymentType != null &&
                   nonCashPaymentType.PaymentSystem == null &&
                   BasePaymentType.PaymentGroup == PaymentGroup.CARD;
        }

        /// <summary>
        /// Проверка типа оплаты на BraratroNet
        /// </summary>
        /// <returns>true если BraratroNet, false в противном случае</returns>
        public bool IsBraratroNetPaymentItem() {
            var nonCashPaymentType = BasePaymentType as NonCashPaymentType;
            return nonCashPaymentType?.PaymentSystem != null && nonCashPaymentType.PaymentSystem.IsBraratroNet;
        }

        /// <summary>
        /// Проверка типа оплаты на Plastek
        /// </summary>
        /// <returns>true если Plastek, false в противном случае</returns>
        public bool IsPlastekPaymentItem() {
            var nonCashPaymentType = BasePaymentType as NonCashPaymentType;
            return nonCashPaymentType?.PaymentSystem != null && nonCashPaymentType.PaymentSystem.IsPlastek;
        }

        /// <summary>
        /// In credit
        /// </summary>
        public bool IsCreditPaymentItem() => BasePaymentType is CreditPaymentType;

        /// <summary>
        /// Проверка типа оплаты на ExternalApi
        /// </summary>
        /// <returns>true если ExternalApi, false в противном случае</returns>
        private bool IsExternalApiPaymentItem() => BasePaymentType is ExternalApiPaymentType; 

        /// <summary>
        /// Проверка типа оплаты на braratroCard5
        /// </summary>
        /// <returns>true если BraratroCard5, false в противном случае</returns>
        public bool IsBraratroCard5PaymentItem() {
            var nonCashPaymentType = BasePaymentType as NonCashPaymentType;
            return nonCashPaymentType?.PaymentSystem != null && nonCashPaymentType.PaymentSystem.IsBraratroCard5;
        }

        /// <summary>
        /// Проверка типа оплаты на braratroCard51
        /// </summary>
        /// <returns>true если BraratroCard51, false в противном случае</returns>
        public bool IsBraratroCard51PaymentItem() => BasePaymentType is BraratroCard51PaymentType; 

        /// <summary>
        /// Возможно ли редактирование "К Оплате" у данного способа (по аналогии с braratroOffice: он считается
        /// изменяемым, если его тип наличные, карта или списание).
        /// </summary>
        /// <returns>true если оплата того типа, у которого можно изменить "К оплате", false в противном случае</returns>
        public bool CanChangeSumToPay() {
            // Credit is allowed through its own check beside the CASH, CARD and WRITEOFF groups.
            // An empty record returns false before BasePaymentType is used.
            return !IsEmpty && (
                BasePaymentType.PaymentGroup.In(PaymentGroup.CASH, PaymentGroup.CARD, PaymentGroup.WRITEOFF) ||
                IsCreditPaymentItem()
            );
        }

        /// <summary>
        /// Method to check whether selected payment type is supported before WriteoffAndVoucherPaymentProtocol
        /// was introduced in braratroFront.
        /// </summary>
        /// <returns>true if payment type is supported by braratroFront BEFORE ExternalPaymentSystemsWriteoffAndVoucherProtocol, false otherwise or payment type is null</returns>
        private static bool IsPaymentTypeSupportedBeforeExternalPaymentSystemsWriteoffAndVoucherProtocol(PaymentType paymentType) {
            // These are the types an older terminal accepts without the write-off and voucher
            // protocol. Null and all other types return false.
            if (paymentType is CashPaymentType) { // braratroFront 6.7 и выше
                return true;
            }
            if (paymentType is CreditPaymentType) { // braratroFront 7.4 и выше
                return true;
            }

            var nonCashPaymentType = paymentType as NonCashPaymentType;
            if (nonCashPaymentType == null) {
                return false;
            }

            var paymentSystem = nonCashPaymentType.PaymentSystem;
            if ((paymentSystem == null) && (paymentType.PaymentGroup == PaymentGroup.CARD)) { // braratroFront 6.7 и выше
                return true;
            }

            if (paymentSystem != null) {
                if (paymentSystem.IsBraratroNet || paymentSystem.IsPlastek) { // braratroFront 6.7 и выше
                    return true;
                }
            }

            return false;
        }

        #region Validation

        public override void GetPropertyError(string propertyName, ErrorInfo info) {

            // The empty placeholder line is never validated, so the trailing blank row shows no
            // errors.
            if (IsEmpty) {
                return;
            }

            if ("PaymentType" == propertyName) {
                if (PaymentType == null) {
                    info.ErrorType = ErrorType.Critical;
                    info.ErrorText = Resources.InputPaymentType;
                    return;
                }

                // проверка на наличие нового протокола и указанное значение протокола в конфиге
                // актуально только для старых пейментайпов, которые могут быть созданы в данной версии
                if (deliveryOrderEditRecord.DeliveryTerminal != null) {
                    if (!deliveryOrderEditRecord.DeliveryTerminal.IsProtocolSupported(DeliveryPluginProtocol.EXTERNAL_PAYMENT_SYSTEMS_WRITEOFF_AND_VOUCHER_SUPPORT) &&
                        !IsPaymentTypeSupportedBeforeExternalPaymentSystemsWriteoffAndVoucherProtocol(PaymentType)) {
                        info.ErrorType = ErrorType.Critical;
                        info.ErrorText =
                            string.Format(Resources.DeliveryTerminalOldForExternalAndWriteoffPaymentsFormat,
                                PaymentType.NameLocal);
                        return;
                    }
                    // BraratroCard5 and BraratroCard51 are checked against separate protocols but
                    // share one message.
                    if (!deliveryOrderEditRecord.DeliveryTerminal.IsProtocolSupported(DeliveryPluginProtocol.BRARATRO_CARD_5) && IsBraratroCard5PaymentItem()) {
                        info.ErrorType = ErrorType.Critical;
                        info.ErrorText = string.Format(Resources.DeliveryTerminalOldForIikoCard5Payments, "braratroCard"); 
                        return;
                    }
                    if (!deliveryOrderEditRecord.DeliveryTerminal.IsProtocolSupported(DeliveryPluginProtocol.BRARATRO_CARD_51) && IsBraratroCard51PaymentItem()) {
                        info.ErrorType = ErrorType.Critical;
                        info.ErrorText = string.Format(Resources.DeliveryTerminalOldForIikoCard5Payments, "braratroCard");
                        return;
                    }
                }
            }
            else if ("Sum" == propertyName) {
                // A zero sum is allowed only when the order total is zero, the line is BraratroNet,
                // or some line of the order is a prepay. A negative sum is never allowed.
                if ((Sum < decimal.Zero) ||
                    (Sum == decimal.Zero) && deliveryOrderEditRecord.OrderSum != decimal.Zero && !IsBraratroNetPaymentItem() && !deliveryOrderEditRecord.PaymentItemRecords.Any(pi => pi.IsPrepay)) {
                    info.ErrorType = ErrorType.Critical;
                    info.ErrorText = Resources.PaymentSumShouldBeGreateThanZero;
                    return;
                }
                if (Sum == decimal.Zero) {
                    // At most one zero-sum line is allowed among the non-empty lines. For example,
                    // two lines at 0 flag every zero line.
                    var count = deliveryOrderEditRecord.PaymentItemRecords.GetNotEmpty().Count(e => e.Sum == decimal.Zero);
                    if (count > 1) {
                        info.ErrorType = ErrorType.Critical;
                        info.ErrorText = Resources.ZeroOrderCanHaveOnlyOneTypePayment;
                    }
                }
            }
        }
        #endregion

        private Guid id;
        private PaymentType paymentType;
        decimal sum;
        private string propertiesText;
        private bool isPrepay;
        private bool isPreliminary;
        private bool isExternal;
        private bool isProcessedExternally;
        private bool isFiscalizedExternally;
        private DeliveryPaymentItemProperties properties;
        private DeliveryPaymentItem sourceItem;
        private readonly DeliveryOrderEditRecord deliveryOrderEditRecord;
    }
}
