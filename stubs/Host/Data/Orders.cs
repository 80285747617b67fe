// Stand-in for the back-office host's delivery-order entities (Brarovo.Data): orders, drafts, items, modifiers, guests, combos, discounts.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;

namespace Brarovo.Data
{
    /// <summary>
    /// What a delivery order and its draft have in common. The order holds its children
    /// (items, guests, payments, discounts, combos, opinion marks) in its lists; references to
    /// other entities (customer, terminal, street, users) are the entities themselves.
    /// </summary>
    public abstract class AbstractDeliveryOrder : Entity
    {
        protected AbstractDeliveryOrder() { }

        protected AbstractDeliveryOrder(Guid id) : base(id) { }

        /// <summary>Raised by the server each time it stores the order.</summary>
        public int Revision { get; set; }

        public string DeliveryNumber { get; set; }

        /// <summary>The external source (web shop, aggregator) the order came from, if any.</summary>
        public Guid? SourceId { get; set; }

        public string SourceKey { get; set; }

        public Guid? ReferrerId { get; set; }

        public Guid OrderId { get; set; }

        public DeliveryStatus DeliveryStatus { get; set; }

        public OrderType OrderType { get; set; }

        public bool IsSelfService { get; set; }

        public Customer Customer { get; set; }

        public string CustomerName { get; set; }

        public string PhoneNumber { get; set; }

        public string EmailAddress { get; set; }

        public DeliveryAddress Address { get; set; }

        public double? Latitude { get; set; }

        public double? Longitude { get; set; }

        public string Zone { get; set; }

        public DeliveryTerminal DeliveryTerminal { get; set; }

        public Guid? TerminalId { get; set; }

        public User DeliveryOperator { get; set; }

        public User Courier { get; set; }

        public bool IsCourierSelectedManually { get; set; }

        public DeliveryExternalCourierServiceData EcsData { get; set; }

        public Conception Conception { get; set; }

        public MarketingSource MarketingSource { get; set; }

        public string Comment { get; set; }

        public decimal OrderSum { get; set; }

        public int PersonsCount { get; set; }

        public bool SplitBetweenPersons { get; set; }

        public DeliveryProblem Problem { get; set; } = new DeliveryProblem();

        public DeliveryCancelCause DeliveryCancelCause { get; set; }

        public string DeliveryCancelComment { get; set; }

        public string OpinionComment { get; set; }

        public string LastVerifiedDeliveryRestrictionsHash { get; set; }

        public string BraratroCard5Coupon { get; set; }

        /// <summary>The same coupon under the product's other spelling.</summary>
        [JsonIgnore]
        public string IikoCard5Coupon
        {
            get => BraratroCard5Coupon;
            set => BraratroCard5Coupon = value;
        }

        public bool IsCustomerAuthorizedInBraratroBiz { get; set; }

        /// <summary>The same flag under the product's other spelling.</summary>
        [JsonIgnore]
        public bool IsCustomerAuthorizedInIikoBiz
        {
            get => IsCustomerAuthorizedInBraratroBiz;
            set => IsCustomerAuthorizedInBraratroBiz = value;
        }

        public DateTime CreatedTime { get; set; }

        /// <summary>The time the order is to be delivered (or picked up).</summary>
        public DateTime DeliveryDate { get; set; }

        public bool? IsDeliveryDateSelectedManuallyForExternalOrder { get; set; }

        public long? DeliveryDurationInMinutes { get; set; }

        public long? LastDefaultTerminalDeliveryDurationInMinutes { get; set; }

        public DateTime? ConfirmTime { get; set; }

        public DateTime? PrintTime { get; set; }

        public DateTime? CookingFinishTime { get; set; }

        public DateTime? BillTime { get; set; }

        public DateTime? SendTime { get; set; }

        public DateTime? ActualTime { get; set; }

        public DateTime? CloseTime { get; set; }

        public DateTime? CancelTime { get; set; }

        public bool ForceClosed { get; set; }

        public DateTime? ForceCloseTime { get; set; }

        public DateTime? PredictedCookingCompleteTime { get; set; }

        public DateTime? PredictedDeliveryTime { get; set; }

        public List<DeliveryOrderItem> Items { get; set; } = new List<DeliveryOrderItem>();

        public List<DeliveryOrderGuest> Guests { get; set; } = new List<DeliveryOrderGuest>();

        public List<DeliveryPaymentItem> PaymentItems { get; set; } = new List<DeliveryPaymentItem>();

        public List<DeliveryDiscount> Discounts { get; set; } = new List<DeliveryDiscount>();

        public List<DeliveryOrderComboInfo> Combos { get; set; } = new List<DeliveryOrderComboInfo>();

        public List<SurveyItemResponse> OpinionMarks { get; set; } = new List<SurveyItemResponse>();

        public List<AppliedManualCondition> AppliedManualConditions { get; set; } = new List<AppliedManualCondition>();

        /// <summary>An order that came from an outside source rather than from an operator.</summary>
        public bool IsExternalOrder() => SourceId.HasValue;

        /// <summary>
        /// When the kitchen has to start: the delivery time less the delivery duration, never
        /// before the order was created.
        /// </summary>
        public DateTime GetCookingStartTime()
        {
            var start = DeliveryDate.AddMinutes(-(DeliveryDurationInMinutes ?? 0));
            return start < CreatedTime ? CreatedTime : start;
        }

        public string GetDeliveryNumberWrapper() => GetDeliveryNumberWrapper(DeliveryNumber, SourceId);

        /// <summary>The number shown to people: an external order's number is marked with a '*'.</summary>
        public static string GetDeliveryNumberWrapper(string deliveryNumber, Guid? sourceId) =>
            sourceId.HasValue ? deliveryNumber + "*" : deliveryNumber;
    }

    /// <summary>A delivery order as the server stores it.</summary>
    public class DeliveryOrder : AbstractDeliveryOrder
    {
        public DeliveryOrder() { }

        public DeliveryOrder(
            Guid id,
            Customer customer,
            DeliveryStatus deliveryStatus,
            string phoneNumber,
            decimal orderSum,
            DeliveryAddress address,
            DateTime deliveryDate,
            DeliveryProblem problem,
            string deliveryNumber,
            OrderType orderType,
            DateTime createdTime,
            bool splitBetweenPersons)
            : base(id)
        {
            Customer = customer;
            DeliveryStatus = deliveryStatus;
            PhoneNumber = phoneNumber;
            OrderSum = orderSum;
            Address = address;
            DeliveryDate = deliveryDate;
            Problem = problem ?? new DeliveryProblem();
            DeliveryNumber = deliveryNumber;
            OrderType = orderType;
            CreatedTime = createdTime;
            SplitBetweenPersons = splitBetweenPersons;
        }

        public DateTime? LastModifyDate { get; set; }

        /// <summary>True where the last change came from this back office, false where a terminal made it.</summary>
        public bool LastUpdateFromCallCenter { get; set; } = true;

        public double? AvgMark { get; set; }

        public double? AvgCourierMark { get; set; }

        public double? AvgFoodMark { get; set; }

        public double? AvgOperatorMark { get; set; }

        public bool LastUpdateWasFromCallCenter() => LastUpdateFromCallCenter;

        /// <summary>The sum of the order's discounts (negative) and increases (positive).</summary>
        public decimal TotalDiscountOrIncreaseSum() => Discounts.Sum(d => d.DiscountOrIncreaseSum);

        /// <summary>The entities the order refers to, by id, with the revision the order saw.</summary>
        public IDictionary<Guid, int> GetDependents()
        {
            var result = new Dictionary<Guid, int>();
            if (Customer != null)
            {
                result[Customer.Id] = Customer.Revision;
            }

            if (DeliveryTerminal != null)
            {
                result[DeliveryTerminal.Id] = DeliveryTerminal.Revision;
            }

            if (Address?.Street != null)
            {
                result[Address.Street.Id] = Address.Street.Revision;
            }

            return result;
        }
    }

    /// <summary>An unsaved copy of an order kept by the server while an operator edits it.</summary>
    public class DeliveryOrderDraft : AbstractDeliveryOrder
    {
        /// <summary>The order this draft was made of.</summary>
        public DeliveryOrder DeliveryOrder { get; set; }
    }

    /// <summary>An order line (or modifier) as the discounts see it.</summary>
    public interface IDeliveryOrderItem
    {
    }

    /// <summary>A product line of an order. The order holds it in <see cref="AbstractDeliveryOrder.Items"/>.</summary>
    public class DeliveryOrderItem : Entity, IDeliveryOrderItem
    {
        public DeliveryOrderItem() { }

        /// <summary>A new item; the order passed is the one whose Items list will hold it.</summary>
        public DeliveryOrderItem(
            Guid id,
            int rank,
            DeliveryOrder deliveryOrder,
            decimal amount,
            decimal price,
            Guid? comboId,
            Guid? comboGroupId,
            Product product,
            decimal sum,
            bool deleted,
            string comment,
            DeliveryOrderItemStatus status)
            : base(id)
        {
            Rank = rank;
            Amount = amount;
            Price = price;
            ComboId = comboId;
            ComboGroupId = comboGroupId;
            Product = product;
            Sum = sum;
            Deleted = deleted;
            Comment = comment;
            Status = status;
        }

        public int Rank { get; set; }

        public Product Product { get; set; }

        public ProductSize Size { get; set; }

        public decimal Amount { get; set; }

        public decimal Price { get; set; }

        public bool PricePredefined { get; set; }

        public decimal Sum { get; set; }

        public string Comment { get; set; }

        public DeliveryOrderItemStatus Status { get; set; }

        public DeletionMethod DeletionMethod { get; set; }

        public User Waiter { get; set; }

        /// <summary>The guest (see <see cref="AbstractDeliveryOrder.Guests"/>) the item is for.</summary>
        public Guid? GuestId { get; set; }

        /// <summary>The combo (see <see cref="AbstractDeliveryOrder.Combos"/>) the item belongs to.</summary>
        public Guid? ComboId { get; set; }

        public Guid? ComboGroupId { get; set; }

        /// <summary>Shared by the one or two pieces of a compound (half-and-half) item.</summary>
        public Guid? OrderItemsAggregationId { get; set; }

        public bool Splitted { get; set; }

        public bool MainPiece { get; set; }

        public List<DeliveryOrderItemModifier> Modifiers { get; set; } = new List<DeliveryOrderItemModifier>();
    }

    /// <summary>A modifier of an order item, held in <see cref="DeliveryOrderItem.Modifiers"/>.</summary>
    public class DeliveryOrderItemModifier : Entity, IDeliveryOrderItem
    {
        public DeliveryOrderItemModifier() { }

        public DeliveryOrderItemModifier(Guid id, decimal amount, decimal price, decimal sum, Product product)
            : base(id)
        {
            Amount = amount;
            Price = price;
            Sum = sum;
            Product = product;
        }

        public Product Product { get; set; }

        public ProductGroup ModifierGroup { get; set; }

        public ProductSize Size { get; set; }

        public decimal Amount { get; set; }

        public decimal Price { get; set; }

        public bool PricePredefined { get; set; }

        public decimal Sum { get; set; }

        /// <summary>A modifier common to both pieces of a compound item.</summary>
        public bool Common { get; set; }

        public DeletionMethod DeletionMethod { get; set; }
    }

    /// <summary>A guest of an order; items refer to it by <see cref="DeliveryOrderItem.GuestId"/>.</summary>
    public class DeliveryOrderGuest : Entity
    {
        public DeliveryOrderGuest() { }

        public DeliveryOrderGuest(Guid id, DeliveryOrder deliveryOrder, string name) : base(id)
        {
            Name = name;
        }

        public string Name { get; set; }
    }

    /// <summary>A combo of an order; its items refer to it by <see cref="DeliveryOrderItem.ComboId"/>.</summary>
    public class DeliveryOrderComboInfo : Entity
    {
        public DeliveryOrderComboInfo() { }

        public DeliveryOrderComboInfo(Guid id, DeliveryOrder deliveryOrder, string name, int amount, decimal price, Guid? sourceId)
            : base(id)
        {
            Name = name;
            Amount = amount;
            Price = price;
            SourceId = sourceId;
        }

        public string Name { get; set; }

        public int Amount { get; set; }

        public decimal? Price { get; set; }

        /// <summary>The loyalty program's combo the combo was built from.</summary>
        public Guid? SourceId { get; set; }

        public Guid? ProgramId { get; set; }
    }

    /// <summary>A discount (or increase) applied to an order.</summary>
    public class DeliveryDiscount : Entity
    {
        public DeliveryDiscount() { }

        public DeliveryDiscount(Guid id, DeliveryOrder deliveryOrder, DiscountType discountCardType, decimal discountOrIncreaseSum)
            : base(id)
        {
            DiscountCardType = discountCardType;
            DiscountOrIncreaseSum = discountOrIncreaseSum;
        }

        public DiscountType DiscountCardType { get; set; }

        public decimal DiscountOrIncreaseSum { get; set; }

        public Guid? DiscountCardId { get; set; }

        public string CardNumber { get; set; }
    }

    /// <summary>Whether an order has a problem an operator must look at, and what it is.</summary>
    public class DeliveryProblem
    {
        public DeliveryProblem() { }

        public DeliveryProblem(bool hasProblem, string problem)
        {
            HasProblem = hasProblem;
            Problem = problem;
        }

        public bool HasProblem { get; set; }

        public string Problem { get; set; }
    }

    /// <summary>Why an order was cancelled.</summary>
    public class DeliveryCancelCause : NamedEntity
    {
        /// <summary>A cause the system sets by itself (an operator may not choose it).</summary>
        public bool Reserved { get; set; }
    }

    /// <summary>How a printed item was deleted: the removal type chosen and the operator's comment.</summary>
    public class DeletionMethod
    {
        public DeletionMethod() { }

        public DeletionMethod(RemovalType removalType)
        {
            RemovalType = removalType;
        }

        public RemovalType RemovalType { get; set; }

        public string Comment { get; set; }
    }

    /// <summary>A way to remove a printed item (with or without writing its products off).</summary>
    public class RemovalType : NamedEntity
    {
    }

    /// <summary>Where the customer learned of the restaurant.</summary>
    public class MarketingSource : NamedEntity
    {
    }

    /// <summary>A question of the customer-opinion survey.</summary>
    public class SurveyItem : NamedEntity
    {
        public SurveyType Type { get; set; }

        public LocalizableText Question { get; set; } = new LocalizableText();
    }

    /// <summary>A text in the user's language.</summary>
    public class LocalizableText
    {
        /// <summary>The text in the current language.</summary>
        public string Local { get; set; }

        public override string ToString() => Local;
    }

    /// <summary>A customer's answer to a survey question, held in <see cref="AbstractDeliveryOrder.OpinionMarks"/>.</summary>
    public class SurveyItemResponse : Entity
    {
        public SurveyItemResponse() { }

        public SurveyItemResponse(SurveyItem surveyItem, bool like, Guid deliveryOrderId)
        {
            SurveyItem = surveyItem;
            Like = like;
            DeliveryOrderId = deliveryOrderId;
        }

        public SurveyItem SurveyItem { get; set; }

        public bool Like { get; set; }

        public Guid DeliveryOrderId { get; set; }

        /// <summary>The answer as a mark: 1 for "liked", 0 for "did not like".</summary>
        public int Mark => Like ? 1 : 0;
    }

    /// <summary>A loyalty-program manual condition the operator applied to an order.</summary>
    public class AppliedManualCondition : Entity
    {
        public AppliedManualCondition() { }

        public AppliedManualCondition(Guid conditionId)
        {
            ConditionId = conditionId;
        }

        public Guid? ConditionId { get; set; }
    }

    /// <summary>A concept (brand) of the restaurant chain an order or terminal belongs to.</summary>
    public class Conception : NamedEntity
    {
    }

    /// <summary>A kind of order (delivery by courier, pickup …) the restaurant offers.</summary>
    public class OrderType : NamedEntity
    {
        public OrderServiceType OrderServiceType { get; set; }

        public bool? DefaultForServiceType { get; set; }
    }
}
