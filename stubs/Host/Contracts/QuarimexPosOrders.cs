// Stand-in for the loyalty-card POS server's order and calculation contracts (Quarimex.Pos.Contracts.Data): the order sent, the requests and the loyalty results.
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Quarimex.Pos.Contracts.Data.Deliveries;
using Quarimex.Pos.Contracts.Data.Guests;

namespace Quarimex.Pos.Contracts.Data
{
    #region Order sent to the server

    /// <summary>The server's view of an order: its id, number, open time and items.</summary>
    [DataContract]
    public class Order
    {
        public Order(OrderItem[] items)
        {
            Items = items ?? new OrderItem[0];
        }

        [DataMember]
        public Guid Id { get; set; }

        [DataMember]
        public int Number { get; set; }

        [DataMember]
        public DateTimeOffset OpenTime { get; set; }

        [DataMember]
        public string PointOfSaleGroupName { get; set; }

        /// <summary>Products, modifiers and compound components, each with its own id and parent id.</summary>
        [DataMember]
        public OrderItem[] Items { get; private set; }
    }

    /// <summary>
    /// Short order information of the server (the plug-in names the type in an alias only).
    /// </summary>
    [DataContract]
    public class OrderInfo
    {
    }

    /// <summary>One order line: a product, a modifier or a compound item component.</summary>
    [DataContract]
    public class OrderItem
    {
        [DataContract]
        public enum OrderItemType
        {
            [EnumMember] Product = 0,
            [EnumMember] Modifier = 1,
            [EnumMember] Compound = 2,
            [EnumMember] CompoundModifier = 3,
        }

        /// <summary>Tells which combo (and which group of it) a product belongs to.</summary>
        [DataContract]
        public class ComboItemInformation
        {
            public ComboItemInformation(Guid comboId, Guid comboSourceId, Guid comboGroupId)
            {
                ComboId = comboId;
                ComboSourceId = comboSourceId;
                ComboGroupId = comboGroupId;
            }

            /// <summary>Id of the combo line in the order.</summary>
            [DataMember]
            public Guid ComboId { get; private set; }

            /// <summary>Id of the combo specification (the campaign's combo action).</summary>
            [DataMember]
            public Guid ComboSourceId { get; private set; }

            [DataMember]
            public Guid ComboGroupId { get; private set; }
        }

        [DataMember]
        public Guid Id { get; set; }

        [DataMember]
        public Guid? ParentId { get; set; }

        [DataMember]
        public ComboItemInformation ComboInformation { get; set; }

        [DataMember]
        public decimal Amount { get; set; }

        [DataMember]
        public string ProductCode { get; set; }

        [DataMember]
        public string ProductName { get; set; }

        [DataMember]
        public string ProductCategory { get; set; }

        [DataMember]
        public string Comment { get; set; }

        [DataMember]
        public decimal Sum { get; set; }

        /// <summary>Sum less the discounts that are not the loyalty server's own.</summary>
        [DataMember]
        public decimal SumAfterDiscount { get; set; }

        /// <summary>Sum less every applied discount.</summary>
        [DataMember]
        public decimal SumAfterAllDiscounts { get; set; }

        [DataMember]
        public string Size { get; set; }

        [DataMember]
        public OrderItemType ItemType { get; set; }
    }

    /// <summary>The items chosen for one combo group.</summary>
    [DataContract]
    public class ComboGroupInfo
    {
        [DataMember]
        public Guid ComboGroupId { get; set; }

        [DataMember]
        public OrderItem[] OrderItemWithModifiers { get; set; } = new OrderItem[0];
    }

    #endregion

    #region Requests

    [DataContract]
    public enum ChequeGenerationMode
    {
        [EnumMember] Normal = 0,
    }

    [DataContract]
    public enum DiscountsMode
    {
        [EnumMember] UseDiscounts = 0,
    }

    /// <summary>Sends the whole order (and its delivery) for loyalty calculation.</summary>
    [DataContract]
    public class UpdateOrderRequest
    {
        public UpdateOrderRequest(Order order, Delivery delivery, Guid[] applicableProgramIds, string[] coupons,
            Guid[] appliedManualConditions, ChequeGenerationMode chequeGenerationMode, DiscountsMode discountsMode,
            bool hasComboPositions, Guid[] appliedDynamicDiscounts)
        {
            Order = order;
            Delivery = delivery;
            ApplicableProgramIds = applicableProgramIds;
            Coupons = coupons;
            AppliedManualConditions = appliedManualConditions;
            ChequeGenerationMode = chequeGenerationMode;
            DiscountsMode = discountsMode;
            HasComboPositions = hasComboPositions;
            AppliedDynamicDiscounts = appliedDynamicDiscounts;
        }

        [DataMember]
        public Order Order { get; private set; }

        [DataMember]
        public Delivery Delivery { get; private set; }

        [DataMember]
        public Guid[] ApplicableProgramIds { get; private set; }

        /// <summary>Null when no coupon is entered.</summary>
        [DataMember]
        public string[] Coupons { get; private set; }

        /// <summary>Ids of the manual conditions the operator switched on.</summary>
        [DataMember]
        public Guid[] AppliedManualConditions { get; private set; }

        [DataMember]
        public ChequeGenerationMode ChequeGenerationMode { get; private set; }

        [DataMember]
        public DiscountsMode DiscountsMode { get; private set; }

        [DataMember]
        public bool HasComboPositions { get; private set; }

        [DataMember]
        public Guid[] AppliedDynamicDiscounts { get; private set; }
    }

    /// <summary>Asks which campaigns the guest may pay the already known order through.</summary>
    [DataContract]
    public class GetPaymentsRequest
    {
        public GetPaymentsRequest(Guid orderId, Guid[] applicableProgramIds)
        {
            OrderId = orderId;
            ApplicableProgramIds = applicableProgramIds;
        }

        [DataMember]
        public Guid OrderId { get; private set; }

        [DataMember]
        public Guid[] ApplicableProgramIds { get; private set; }
    }

    /// <summary>Asks the price of one product (with its modifiers) inside a combo group.</summary>
    [DataContract]
    public class GetComboProductPriceRequest
    {
        public GetComboProductPriceRequest(Guid comboSourceActionId, ComboGroupInfo comboGroup)
        {
            ComboSourceActionId = comboSourceActionId;
            ComboGroup = comboGroup;
        }

        [DataMember]
        public Guid ComboSourceActionId { get; private set; }

        [DataMember]
        public ComboGroupInfo ComboGroup { get; private set; }
    }

    /// <summary>Asks the price of a whole combo from the items chosen for its groups.</summary>
    [DataContract]
    public class GetComboPriceRequest
    {
        public GetComboPriceRequest(Guid comboSourceActionId, ComboGroupInfo[] comboGroups)
        {
            ComboSourceActionId = comboSourceActionId;
            ComboGroups = comboGroups;
        }

        [DataMember]
        public Guid ComboSourceActionId { get; private set; }

        [DataMember]
        public ComboGroupInfo[] ComboGroups { get; private set; }
    }

    #endregion

    #region Results

    /// <summary>Answer to authorization, order update and payment queries.</summary>
    [DataContract]
    public class CheckinResult
    {
        /// <summary>The authorized guest; null when nobody is authorized.</summary>
        [DataMember]
        public GuestInfo UserData { get; set; }

        [DataMember]
        public LoyaltyResult LoyaltyResult { get; set; }

        [DataMember]
        public ApplicableMarketingCampaignInfo[] ApplicableMarketingCampaignInfos { get; set; } =
            new ApplicableMarketingCampaignInfo[0];
    }

    /// <summary>What the loyalty programs made of the order.</summary>
    [DataContract]
    public class LoyaltyResult
    {
        [DataMember]
        public ProgramResult[] ProgramResults { get; set; } = new ProgramResult[0];
    }

    /// <summary>The result of one loyalty program for the order.</summary>
    [DataContract]
    public class ProgramResult
    {
        [DataMember]
        public Guid ProgramId { get; set; }

        [DataMember]
        public Guid MarketingCampaignId { get; set; }

        [DataMember]
        public string Name { get; set; }

        /// <summary>Discounts given, per order item.</summary>
        [DataMember]
        public LoyaltyOperation[] Operations { get; set; } = new LoyaltyOperation[0];

        [DataMember]
        public Upsale[] Upsales { get; set; } = new Upsale[0];

        [DataMember]
        public FreeProductsGroup[] FreeProducts { get; set; } = new FreeProductsGroup[0];

        /// <summary>Combo specifications of the program.</summary>
        [DataMember]
        public ComboSpecification[] Combos { get; set; } = new ComboSpecification[0];

        /// <summary>Combos the order's items can already be assembled into.</summary>
        [DataMember]
        public AvailableCombo[] AvailableCombos { get; set; } = new AvailableCombo[0];

        [DataMember]
        public ManualCondition[] ManualConditions { get; set; } = new ManualCondition[0];
    }

    /// <summary>A discount on one order item (none when OrderItemId is null).</summary>
    [DataContract]
    public class LoyaltyOperation
    {
        [DataMember]
        public Guid? OrderItemId { get; set; }

        [DataMember]
        public decimal DiscountSum { get; set; }
    }

    /// <summary>A suggestion to the operator: a text and the products it proposes (none for plain advice).</summary>
    [DataContract]
    public class Upsale
    {
        [DataMember]
        public string SuggestionText { get; set; }

        [DataMember]
        public string[] ProductCodes { get; set; } = new string[0];
    }

    /// <summary>Gifts the guest may choose from.</summary>
    [DataContract]
    public class FreeProductsGroup
    {
        [DataMember]
        public string[] ProductCodes { get; set; } = new string[0];

        [DataMember]
        public FreeProduct[] Products { get; set; } = new FreeProduct[0];
    }

    /// <summary>A gift product; Sizes names the allowed sizes, none meaning any size.</summary>
    [DataContract]
    public class FreeProduct
    {
        [DataMember]
        public string Code { get; set; }

        [DataMember]
        public string[] Sizes { get; set; } = new string[0];
    }

    /// <summary>A combo the order's items fit, with the order item proposed for each combo group.</summary>
    [DataContract]
    public class AvailableCombo
    {
        [DataMember]
        public Guid SpecificationId { get; set; }

        /// <summary>Combo group id → order item id (null when the group has no item yet).</summary>
        [DataMember]
        public Dictionary<Guid, Guid?> OrderItemIds { get; set; } = new Dictionary<Guid, Guid?>();
    }

    /// <summary>A condition the operator switches on by hand.</summary>
    [DataContract]
    public class ManualCondition
    {
        [DataMember]
        public Guid Id { get; set; }

        [DataMember]
        public string Name { get; set; }
    }

    /// <summary>A combo of a campaign: groups of products and how the combo price is formed.</summary>
    [DataContract]
    public class ComboSpecification
    {
        [DataContract]
        public enum ComboPriceModificationType
        {
            /// <summary>The combo costs PriceModification.</summary>
            [EnumMember] Set = 0,
        }

        [DataContract]
        public class ComboGroup
        {
            [DataMember]
            public Guid Id { get; set; }

            [DataMember]
            public string Name { get; set; }

            [DataMember]
            public ComboProduct[] Products { get; set; } = new ComboProduct[0];
        }

        [DataContract]
        public class ComboProduct
        {
            [DataMember]
            public string Code { get; set; }

            /// <summary>Size name; empty means any size.</summary>
            [DataMember]
            public string Size { get; set; }

            [DataMember]
            public decimal PriceModificationAmount { get; set; }

            [DataMember]
            public string[] ForbiddenModifiersCodes { get; set; } = new string[0];
        }

        /// <summary>Id of the campaign's combo action.</summary>
        [DataMember]
        public Guid SourceActionId { get; set; }

        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public decimal PriceModification { get; set; }

        [DataMember]
        public ComboPriceModificationType PriceModificationType { get; set; }

        [DataMember]
        public ComboGroup[] Groups { get; set; } = new ComboGroup[0];
    }

    /// <summary>Price of a combo; groups filled wrongly are named by id.</summary>
    [DataContract]
    public class CalculateComboPriceResult
    {
        [DataMember]
        public decimal Price { get; set; }

        [DataMember]
        public Guid[] IncorrectlyFilledGroups { get; set; } = new Guid[0];
    }

    #endregion
}
