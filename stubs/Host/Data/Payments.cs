// Stand-in for the back-office host's payment and discount entities (Brarovo.Data): payment types, payment items, discount types, cards.
using System;
using System.Collections.Generic;
using System.Linq;
using Brarovo.Common.Currency;
using Brarovo.Framework.Data;

namespace Brarovo.Data
{
    /// <summary>A way to pay. Its subclasses say which kind (cash, non-cash, credit, write-off, voucher).</summary>
    public class PaymentType : NamedEntity
    {
        public PaymentGroup PaymentGroup { get; set; }

        public PaymentProcessingType PaymentProcessingType { get; set; }

        /// <summary>Not offered at the front terminals.</summary>
        public bool HideInFront { get; set; }

        /// <summary>The departments the type may be used in.</summary>
        public List<DepartmentEntity> Departments { get; set; } = new List<DepartmentEntity>();

        /// <summary>Whether the type may be combined with other payments in one order.</summary>
        public bool Combinable { get; set; }

        /// <summary>Whether a payment of this type must cover its sum exactly (no change).</summary>
        public bool SetExactPrice { get; set; }

        /// <summary>
        /// The product categories the type may pay for. Null (or empty) means every category.
        /// </summary>
        public List<ProductCategory> CompatibleCategories { get; set; }

        /// <summary>The type this one is a variant of, if any (see <see cref="GetBaseType"/>).</summary>
        public PaymentType BaseType { get; set; }

        /// <summary>The type at the root of the variant chain: the one that says how the payment works.</summary>
        public PaymentType GetBaseType() => BaseType == null ? this : BaseType.GetBaseType();

        /// <summary>Whether the type may not pay for products of the category.</summary>
        public bool IsIncompatibleWithCategory(ProductCategory category) =>
            CompatibleCategories != null && CompatibleCategories.Count > 0 && !CompatibleCategories.Contains(category);

        /// <summary>Whether payments of this type go through the loyalty card (version 5) system.</summary>
        public bool IsBraratroCard5() => (GetBaseType() as NonCashPaymentType)?.PaymentSystem?.IsBraratroCard5 == true;
    }

    /// <summary>Who processes payments of a type.</summary>
    public enum PaymentProcessingType
    {
        /// <summary>The terminal (front) processes them.</summary>
        INTERNAL,

        /// <summary>An outside system processes them (they come with external orders).</summary>
        EXTERNAL,
    }

    public class CashPaymentType : PaymentType
    {
    }

    public class NonCashPaymentType : PaymentType
    {
        /// <summary>The outside system that processes the payment; null for a plain bank card.</summary>
        public PaymentSystem PaymentSystem { get; set; }

        /// <summary>A fixed face value (certificates and the like), if the type has one.</summary>
        public decimal? Nominal { get; set; }

        /// <summary>Payments of the type are counted as a discount.</summary>
        public bool ProccessAsDiscount { get; set; }

        /// <summary>The discount type such payments are counted as.</summary>
        public DiscountType ReplaceDiscount { get; set; }
    }

    public class CreditPaymentType : NonCashPaymentType
    {
        public bool UseInDeliveryForCounteragents { get; set; }

        public bool AuthByCounteragent { get; set; }

        public bool AuthByEmployee { get; set; }
    }

    /// <summary>A payment type processed through an outside system's API (loyalty card version 5).</summary>
    public class ExternalApiPaymentType : NonCashPaymentType
    {
    }

    /// <summary>A payment type paying from a guest's loyalty card (version 5.1) account.</summary>
    public class BraratroCard51PaymentType : NonCashPaymentType
    {
    }

    public class WriteoffPaymentType : NonCashPaymentType
    {
        /// <summary>The document a write-off of this type makes.</summary>
        public DocumentType DocumentType { get; set; }

        /// <summary>Whether the operator must give a reason; null counts as no.</summary>
        public bool? IsReasonRequired { get; set; }
    }

    /// <summary>The kind of a store document.</summary>
    public enum DocumentType
    {
        WRITEOFF_DOCUMENT,
        PRODUCTION_DOCUMENT,
        INTERNAL_TRANSFER,
    }

    public class VoucherPaymentType : NonCashPaymentType
    {
    }

    /// <summary>An outside system processing non-cash payments; one of its flags says which.</summary>
    public class PaymentSystem : NamedEntity
    {
        public bool IsBraratroNet { get; set; }

        public bool IsBraratroCard5 { get; set; }

        public bool IsBraratroCard51 { get; set; }

        public bool IsPlastek { get; set; }

        public bool IsSbrf { get; set; }

        public bool IsSmartSale { get; set; }

        public bool IsTrpos { get; set; }

        /// <summary>The product sold when a card of the system is topped up.</summary>
        public Product ReplenishProduct { get; set; }
    }

    /// <summary>A payment of an order, held in <see cref="AbstractDeliveryOrder.PaymentItems"/>.</summary>
    public abstract class DeliveryPaymentItem : Entity
    {
        protected DeliveryPaymentItem() { }

        /// <summary>A new payment; the order passed is the one whose PaymentItems list will hold it.</summary>
        protected DeliveryPaymentItem(
            Guid id,
            DeliveryOrder deliveryOrder,
            PaymentType paymentType,
            decimal sum,
            bool isPrepay,
            bool isPreliminary,
            bool isExternal,
            bool isProcessedExternally,
            bool isFiscalizedExternally)
            : base(id)
        {
            PaymentType = paymentType;
            Sum = sum;
            IsPrepay = isPrepay;
            IsPreliminary = isPreliminary;
            IsExternal = isExternal;
            IsProcessedExternally = isProcessedExternally;
            IsFiscalizedExternally = isFiscalizedExternally;
        }

        public PaymentType PaymentType { get; set; }

        public decimal Sum { get; set; }

        public bool IsPrepay { get; set; }

        public bool IsPreliminary { get; set; }

        public bool IsExternal { get; set; }

        public bool IsProcessedExternally { get; set; }

        public bool IsFiscalizedExternally { get; set; }
    }

    public class CashDeliveryPaymentItem : DeliveryPaymentItem
    {
        public CashDeliveryPaymentItem() { }

        public CashDeliveryPaymentItem(Guid id, DeliveryOrder deliveryOrder, PaymentType paymentType, decimal sum, bool isPrepay,
            bool isPreliminary, bool isExternal, bool isProcessedExternally, bool isFiscalizedExternally)
            : base(id, deliveryOrder, paymentType, sum, isPrepay, isPreliminary, isExternal, isProcessedExternally, isFiscalizedExternally)
        {
        }
    }

    /// <summary>A payment through a non-cash payment type.</summary>
    public abstract class NonCashDeliveryPaymentItem : DeliveryPaymentItem
    {
        protected NonCashDeliveryPaymentItem() { }

        protected NonCashDeliveryPaymentItem(Guid id, DeliveryOrder deliveryOrder, PaymentType paymentType, decimal sum, bool isPrepay,
            bool isPreliminary, bool isExternal, bool isProcessedExternally, bool isFiscalizedExternally, string customData)
            : base(id, deliveryOrder, paymentType, sum, isPrepay, isPreliminary, isExternal, isProcessedExternally, isFiscalizedExternally)
        {
            CustomData = customData;
        }

        /// <summary>What the processing system keeps with the payment.</summary>
        public string CustomData { get; set; }
    }

    /// <summary>A bank card payment without a processing system.</summary>
    public class CardDeliveryPaymentItem : NonCashDeliveryPaymentItem
    {
        public CardDeliveryPaymentItem() { }

        public CardDeliveryPaymentItem(Guid id, DeliveryOrder deliveryOrder, PaymentType paymentType, decimal sum, bool isPrepay,
            bool isPreliminary, bool isExternal, bool isProcessedExternally, bool isFiscalizedExternally,
            string cardNumber = null, string customData = null)
            : base(id, deliveryOrder, paymentType, sum, isPrepay, isPreliminary, isExternal, isProcessedExternally, isFiscalizedExternally, customData)
        {
            CardNumber = cardNumber;
        }

        public string CardNumber { get; set; }
    }

    /// <summary>A payment through an outside system's API (loyalty card version 5).</summary>
    public class ExternalApiDeliveryPaymentItem : NonCashDeliveryPaymentItem
    {
        public ExternalApiDeliveryPaymentItem() { }

        public ExternalApiDeliveryPaymentItem(Guid id, DeliveryOrder deliveryOrder, PaymentType paymentType, decimal sum, bool isPrepay,
            bool isPreliminary, bool isExternal, bool isProcessedExternally, bool isFiscalizedExternally, string customData = null)
            : base(id, deliveryOrder, paymentType, sum, isPrepay, isPreliminary, isExternal, isProcessedExternally, isFiscalizedExternally, customData)
        {
        }
    }

    /// <summary>A payment from a guest's loyalty card (version 5.1) account.</summary>
    public class BraratroCard51DeliveryPaymentItem : NonCashDeliveryPaymentItem
    {
        public BraratroCard51DeliveryPaymentItem() { }

        public BraratroCard51DeliveryPaymentItem(Guid id, DeliveryOrder deliveryOrder, PaymentType paymentType, decimal sum, bool isPrepay,
            bool isPreliminary, bool isExternal, bool isProcessedExternally, bool isFiscalizedExternally, string customData,
            string credential, BraratroCard51SearchScope searchScope)
            : base(id, deliveryOrder, paymentType, sum, isPrepay, isPreliminary, isExternal, isProcessedExternally, isFiscalizedExternally, customData)
        {
            Credential = credential;
            SearchScope = searchScope;
        }

        /// <summary>What the guest was found by (card number, track, phone …).</summary>
        public string Credential { get; set; }

        public BraratroCard51SearchScope SearchScope { get; set; }
    }

    /// <summary>What identifies a guest to the older online loyalty system.</summary>
    public enum BraratroNetExternalIdType
    {
        None,
        CardTrack,
        PhoneNumber,
        MagnetCardNumber,
    }

    /// <summary>A payment through the older online loyalty system.</summary>
    public class BraratroNetDeliveryPaymentItem : NonCashDeliveryPaymentItem
    {
        public string CardNumber { get; set; }

        /// <summary>What <see cref="ExternalId"/> is (card, phone …).</summary>
        public BraratroNetExternalIdType ExternalIdType { get; set; }

        public string ExternalId { get; set; }

        /// <summary>The discount the system gave on the payment.</summary>
        public decimal Discount { get; set; }
    }

    /// <summary>A payment by a card of the card-processing system.</summary>
    public class PlastekDeliveryPaymentItem : NonCashDeliveryPaymentItem
    {
        public PlastekDeliveryPaymentItem() { }

        public PlastekDeliveryPaymentItem(Guid id, DeliveryOrder deliveryOrder, PaymentType paymentType, decimal sum, bool isPrepay,
            bool isPreliminary, bool isExternal, bool isProcessedExternally, bool isFiscalizedExternally,
            string customData = null, string cardNumber = null)
            : base(id, deliveryOrder, paymentType, sum, isPrepay, isPreliminary, isExternal, isProcessedExternally, isFiscalizedExternally, customData)
        {
            CardNumber = cardNumber;
        }

        public string CardNumber { get; set; }
    }

    /// <summary>A payment through a bank's card terminal.</summary>
    public class SbrfDeliveryPaymentItem : NonCashDeliveryPaymentItem
    {
        public SbrfDeliveryPaymentItem() { }

        public SbrfDeliveryPaymentItem(Guid id, DeliveryOrder deliveryOrder, PaymentType paymentType, decimal sum, bool isPrepay,
            bool isPreliminary, bool isExternal, bool isProcessedExternally, bool isFiscalizedExternally, string customData = null)
            : base(id, deliveryOrder, paymentType, sum, isPrepay, isPreliminary, isExternal, isProcessedExternally, isFiscalizedExternally, customData)
        {
        }
    }

    /// <summary>A payment through a point-of-sale card system.</summary>
    public class SmartSaleDeliveryPaymentItem : NonCashDeliveryPaymentItem
    {
        public SmartSaleDeliveryPaymentItem() { }

        public SmartSaleDeliveryPaymentItem(Guid id, DeliveryOrder deliveryOrder, PaymentType paymentType, decimal sum, bool isPrepay,
            bool isPreliminary, bool isExternal, bool isProcessedExternally, bool isFiscalizedExternally, string customData = null)
            : base(id, deliveryOrder, paymentType, sum, isPrepay, isPreliminary, isExternal, isProcessedExternally, isFiscalizedExternally, customData)
        {
        }
    }

    /// <summary>A payment through a card terminal service.</summary>
    public class TrposDeliveryPaymentItem : NonCashDeliveryPaymentItem
    {
        public TrposDeliveryPaymentItem() { }

        public TrposDeliveryPaymentItem(Guid id, DeliveryOrder deliveryOrder, PaymentType paymentType, decimal sum, bool isPrepay,
            bool isPreliminary, bool isExternal, bool isProcessedExternally, bool isFiscalizedExternally, string customData = null)
            : base(id, deliveryOrder, paymentType, sum, isPrepay, isPreliminary, isExternal, isProcessedExternally, isFiscalizedExternally, customData)
        {
        }
    }

    /// <summary>A payment on credit, charged to a counteragent.</summary>
    public class CreditDeliveryPaymentItem : NonCashDeliveryPaymentItem
    {
        public CreditDeliveryPaymentItem() { }

        public CreditDeliveryPaymentItem(Guid id, DeliveryOrder deliveryOrder, PaymentType paymentType, decimal sum, bool isPrepay,
            bool isPreliminary, bool isExternal, bool isProcessedExternally, bool isFiscalizedExternally, string customData,
            User counteragent)
            : base(id, deliveryOrder, paymentType, sum, isPrepay, isPreliminary, isExternal, isProcessedExternally, isFiscalizedExternally, customData)
        {
            Counteragent = counteragent;
        }

        public User Counteragent { get; set; }
    }

    /// <summary>The order (or part of it) written off at the restaurant's cost.</summary>
    public class WriteoffDeliveryPaymentItem : NonCashDeliveryPaymentItem
    {
        public WriteoffDeliveryPaymentItem() { }

        public WriteoffDeliveryPaymentItem(Guid id, DeliveryOrder deliveryOrder, PaymentType paymentType, decimal sum, bool isPrepay,
            bool isPreliminary, bool isExternal, bool isProcessedExternally, bool isFiscalizedExternally, string customData,
            string reason, int ratio)
            : base(id, deliveryOrder, paymentType, sum, isPrepay, isPreliminary, isExternal, isProcessedExternally, isFiscalizedExternally, customData)
        {
            Reason = reason;
            Ratio = ratio;
        }

        public string Reason { get; set; }

        /// <summary>The part of the cost written off, in percent.</summary>
        public int Ratio { get; set; }
    }

    /// <summary>A payment by vouchers (a count of them).</summary>
    public class VoucherDeliveryPaymentItem : NonCashDeliveryPaymentItem
    {
        public VoucherDeliveryPaymentItem() { }

        public VoucherDeliveryPaymentItem(Guid id, DeliveryOrder deliveryOrder, PaymentType paymentType, decimal sum, bool isPrepay,
            bool isPreliminary, bool isExternal, bool isProcessedExternally, bool isFiscalizedExternally, string customData,
            int count)
            : base(id, deliveryOrder, paymentType, sum, isPrepay, isPreliminary, isExternal, isProcessedExternally, isFiscalizedExternally, customData)
        {
            Count = count;
        }

        public int Count { get; set; }
    }

    /// <summary>A kind of discount (or increase).</summary>
    public class DiscountType : NamedEntity
    {
        /// <summary>The departments the type may be used in.</summary>
        public List<DepartmentEntity> Departments { get; set; } = new List<DepartmentEntity>();

        /// <summary>Chosen by the operator.</summary>
        public bool IsManual { get; set; }

        /// <summary>Given by a discount card.</summary>
        public bool IsCard { get; set; }
    }

    /// <summary>A discount type with its rules: how it is applied and how much it gives.</summary>
    public class DiscountCardType : DiscountType
    {
        public bool IsIikoCard51Discount { get; set; }

        public DiscountCardMode Mode { get; set; }

        /// <summary>A discount (true) or an increase (false).</summary>
        public bool IsDiscount { get; set; }

        /// <summary>The share of the sum, in percent.</summary>
        public decimal Percent { get; set; }

        /// <summary>The sum of a FIXED_SUM type.</summary>
        public decimal FixedSum { get; set; }

        public decimal? MinOrderSum { get; set; }

        public bool Activated { get; set; }

        /// <summary>Applied only in the periods of its schedule.</summary>
        public bool ApplyOnlyInPeriod { get; set; }

        /// <summary>Applied by itself to every order that fits.</summary>
        public bool IsAutomatic { get; set; }

        /// <summary>A card type that may be applied by typing the card's number.</summary>
        public bool CanApplyByCardNumber { get; set; }

        /// <summary>Types with a lower priority are applied first.</summary>
        public int? ApplicationPriority { get; set; }

        /// <summary>The type the loyalty card (version 5.1) system's discounts are counted under.</summary>
        public bool IsDefaultIikoCard51 { get; set; }
    }

    /// <summary>A service fee (rounding of the sum or of the price per unit) counted as a discount type.</summary>
    public class ServiceFeeDiscountType : DiscountType
    {
    }

    /// <summary>A customer's discount card.</summary>
    public class DiscountCard : NamedEntity
    {
        public DiscountCardType Type { get; set; }
    }

    /// <summary>A rule tying a payment type to the discounts it allows.</summary>
    public class PaymentTypeDiscountConstraint : Entity
    {
        public PaymentType PaymentType { get; set; }

        public DiscountType DiscountType { get; set; }

        /// <summary>The payment type and the discount type may not be in one order together.</summary>
        public bool Unbound { get; set; }
    }

    /// <summary>A service fee: how it rounds and the discount type (with its service product) it is counted under.</summary>
    public class ServiceFee : NamedEntity
    {
        public ServiceFeeStrategy Strategy { get; set; }

        /// <summary>The discount type the fee is counted as, with the service product charged for it.</summary>
        public List<KeyValuePair<DiscountType, Product>> ServiceByDiscountType { get; set; } = new List<KeyValuePair<DiscountType, Product>>();
    }

    /// <summary>The setup of the older online loyalty system for one payment type.</summary>
    public class BraratroNetSettings : Entity
    {
        /// <summary>The payment type that pays through the system.</summary>
        public NonCashPaymentType RelatedType { get; set; }

        /// <summary>The address of the system's service.</summary>
        public string BraratroNetServiceAddress { get; set; }

        /// <summary>The account of this back office's department in the system.</summary>
        public BraratroNetDepartmentSettings ForCurrentDepartment { get; set; } = new BraratroNetDepartmentSettings();
    }

    /// <summary>A department's account in the older online loyalty system.</summary>
    public class BraratroNetDepartmentSettings
    {
        /// <summary>The department's id in the system (its organization id).</summary>
        public string BraratroNetId { get; set; }

        public string Password { get; set; }
    }
}
