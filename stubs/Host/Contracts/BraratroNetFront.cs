// Stand-in for the marketing server's front data contracts (braratroNet.Service.Contracts.Front.*): orders, cards, guests and promo actions.
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using iikoNet.Service.Contracts.Front.Data.DiscountMarketingCampaign;

namespace braratroNet.Service.Contracts.Front
{
    /// <summary>Answer to registering a guest (the created or the existing one).</summary>
    [DataContract]
    public class CreateUserResult
    {
        /// <summary>The guest's id on the marketing server.</summary>
        [DataMember]
        public string CustomerId { get; set; }
    }
}

namespace braratroNet.Service.Contracts.Front.Data.Guests
{
    /// <summary>Registers a guest with the marketing server.</summary>
    [DataContract]
    public class CreateUserRequest
    {
        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public string Phone { get; set; }
    }
}

namespace braratroNet.Service.Contracts.Front.Data.PromoActions
{
    /// <summary>Answer to the maximum-payment question.</summary>
    [DataContract]
    public class BraratroNetMaxPaymentResult
    {
        /// <summary>The most the guest may pay for the order through the server.</summary>
        [DataMember]
        public decimal MaxPaymentSum { get; set; }
    }

    /// <summary>Answer to activating campaigns by a keyword.</summary>
    [DataContract]
    public class KeywordActivationResult
    {
        [DataMember]
        public bool Activated { get; set; }

        /// <summary>The campaign the keyword activated, if any.</summary>
        [DataMember]
        public string CampaignName { get; set; }
    }
}

namespace braratroNet.Service.Contracts.Front.Data
{
    /// <summary>What kind of identifier names a guest's card.</summary>
    [DataContract]
    public enum BraratroNetExternalIdType
    {
        [EnumMember] None = 0,
        [EnumMember] CardTrack = 1,
        [EnumMember] PhoneNumber = 2,
        [EnumMember] MagnetCardNumber = 3,
        // Named by the plug-in's wizard authorization info (BraratroNet/BraratroNetService.cs).
        [EnumMember] ServerCard = 4,
        [EnumMember] Phone = 5,
        [EnumMember] SourceKey = 6,
        [EnumMember] Barcode = 7,
    }

    /// <summary>What kind of identifier names the guest in a maximum-payment request.</summary>
    [DataContract]
    public enum MaxPaymentRequestUserIdType
    {
        [EnumMember] CustomerId = 0,
        [EnumMember] CardTrack = 1,
        [EnumMember] PhoneNumberDigits = 2,
        [EnumMember] MagnetCardNumber = 3,
    }

    /// <summary>How much of an order may the guest pay through the marketing server.</summary>
    [DataContract]
    public class BraratroNetMaxPaymentRequest
    {
        /// <summary>The part of the order sum the server may cover.</summary>
        [DataMember]
        public decimal OrderFullSum { get; set; }

        [DataMember]
        public decimal SumToPay { get; set; }

        [DataMember]
        public string UserId { get; set; }

        [DataMember]
        public MaxPaymentRequestUserIdType UserIdType { get; set; }

        [DataMember]
        public string BraratroNetOrganizationId { get; set; }
    }

    /// <summary>A guest's card: balance and payment limits.</summary>
    [DataContract]
    public class BraratroNetCardInfo
    {
        [DataMember]
        public decimal CurrentBalance { get; set; }

        /// <summary>Null when the sum is not limited.</summary>
        [DataMember]
        public decimal? MaxPaymentSum { get; set; }

        [DataMember]
        public decimal MaxPaymentPercent { get; set; }

        /// <summary>The discounts the campaigns give on the order asked about.</summary>
        [DataMember]
        public List<DiscountMarketingCampaign> DiscountMarketingCampaigns { get; set; } = new List<DiscountMarketingCampaign>();

        /// <summary>The codes of the products the campaigns give free with the order asked about.</summary>
        [DataMember]
        public List<string> FreeProductCodes { get; set; } = new List<string>();
    }

    [DataContract]
    public enum BraratroNetOrderType
    {
        [EnumMember] Delivery = 0,
    }

    /// <summary>An order (bill) as the front sends it.</summary>
    [DataContract]
    [KnownType(typeof(BraratroNetRequestInfo))]
    public class BraratroNetOrderInfo
    {
        [DataMember]
        public string OrganizationExternalId { get; set; }

        [DataMember]
        public string OrderId { get; set; }

        [DataMember]
        public int Number { get; set; }

        [DataMember]
        public BraratroNetOrderType OrderType { get; set; }

        [DataMember]
        public DateTimeOffset OpenTime { get; set; }

        [DataMember]
        public int GuestsCount { get; set; }

        [DataMember]
        public decimal Sum { get; set; }

        [DataMember]
        public decimal FullSum { get; set; }

        [DataMember]
        public IList<BraratroNetOrderItem> Items { get; set; } = new List<BraratroNetOrderItem>();

        [DataMember]
        public Delivery Delivery { get; set; }
    }

    /// <summary>An order together with the card it is asked about.</summary>
    [DataContract]
    public class BraratroNetRequestInfo : BraratroNetOrderInfo
    {
        [DataMember]
        public string CardExternalId { get; set; }

        [DataMember]
        public BraratroNetExternalIdType CardExternalIdType { get; set; }
    }

    [DataContract]
    public class BraratroNetOrderItem
    {
        [DataMember]
        public Guid Id { get; set; }

        [DataMember]
        public decimal Amount { get; set; }

        [DataMember]
        public string ProductCode { get; set; }

        [DataMember]
        public string ProductName { get; set; }

        [DataMember]
        public string ProductCategory { get; set; }

        /// <summary>Null when the front does not know.</summary>
        [DataMember]
        public bool? CanBePayedWithBraratroNet { get; set; }

        [DataMember]
        public string Comment { get; set; }

        [DataMember]
        public decimal? FixedPrice { get; set; }

        [DataMember]
        public decimal Sum { get; set; }

        [DataMember]
        public decimal SumAfterDiscount { get; set; }
    }

    [DataContract]
    public enum DeliveryType
    {
        [EnumMember] Courier = 0,
        [EnumMember] Pickup = 1,
    }

    /// <summary>The delivery of an order: date, type, source and address.</summary>
    [DataContract]
    public class Delivery
    {
        [DataMember]
        public Guid ExternalId { get; set; }

        [DataMember]
        public DateTime DeliveryDate { get; set; }

        [DataMember]
        public DeliveryType DeliveryType { get; set; }

        [DataMember]
        public string SourceKey { get; set; }

        [DataMember]
        public string MarketingSource { get; set; }

        [DataMember]
        public City AddressCity { get; set; }

        [DataMember]
        public Street AddressStreet { get; set; }

        [DataMember]
        public Region AddressRegion { get; set; }

        [DataMember]
        public string AddressHouse { get; set; }

        [DataMember]
        public string AddressBuilding { get; set; }

        [DataMember]
        public string AddressFlat { get; set; }

        [DataMember]
        public string Entrance { get; set; }

        [DataMember]
        public string Floor { get; set; }

        [DataMember]
        public string Doorphone { get; set; }
    }

    [DataContract]
    public class City
    {
        [DataMember]
        public Guid Id { get; set; }

        [DataMember]
        public string Name { get; set; }
    }

    [DataContract]
    public class Street
    {
        [DataMember]
        public Guid Id { get; set; }

        [DataMember]
        public string Name { get; set; }
    }

    [DataContract]
    public class Region
    {
        [DataMember]
        public Guid Id { get; set; }

        [DataMember]
        public string Name { get; set; }
    }

    /// <summary>The marketing server's delivery settings for an organization.</summary>
    [DataContract]
    public class DeliverySettings
    {
        /// <summary>Whether a guest may authorize (pay through the server) on their own.</summary>
        [DataMember]
        public bool AuthorizationByClientEnabled { get; set; }
    }
}
