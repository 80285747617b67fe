// Stand-in for the loyalty-card POS server's delivery contracts (Quarimex.Pos.Contracts.Data.Deliveries): the delivery sent with an order.
using System;
using System.Runtime.Serialization;

namespace Quarimex.Pos.Contracts.Data.Deliveries
{
    [DataContract]
    public enum DeliveryType
    {
        [EnumMember] Delivery = 0,
        [EnumMember] Pickup = 1,
    }

    /// <summary>The delivery of an order: when, how, where and where it came from.</summary>
    [DataContract]
    public class Delivery
    {
        [DataMember]
        public Guid Id { get; set; }

        [DataMember]
        public DateTime Date { get; set; }

        [DataMember]
        public DeliveryType Type { get; set; }

        /// <summary>Null when the order has no street.</summary>
        [DataMember]
        public Address Address { get; set; }

        [DataMember]
        public string SourceKey { get; set; }

        [DataMember]
        public string MarketingSource { get; set; }
    }

    [DataContract]
    public class Address
    {
        [DataMember]
        public string StreetName { get; set; }

        [DataMember]
        public string RegionName { get; set; }

        [DataMember]
        public string CityName { get; set; }
    }
}
