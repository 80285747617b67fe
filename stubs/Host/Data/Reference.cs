// Stand-in for the back-office host's reference entities (Brarovo.Data): terminals, payment and
// discount types, price categories. Plain classes with the properties the plug-in reads and writes.
using System;
using System.Collections.Generic;

namespace Brarovo.Data
{
    public class NamedEntity : Entity
    {
        public NamedEntity() { }

        public NamedEntity(Guid id, string name) : base(id) { Name = name; }

        public string Name { get; set; }

        public string NameLocal => Name;

        public override string ToString() => Name;
    }

    public class ClientPriceCategory : NamedEntity
    {
    }

    public class DeliveryTerminal : NamedEntity
    {
        public string DisplayName => Name;
    }

    public class PaymentType : NamedEntity
    {
    }

    public class DiscountType : NamedEntity
    {
    }

    public class DiscountCardType : DiscountType
    {
        public bool IsIikoCard51Discount { get; set; }
    }

    /// <summary>Well-known ids of the host's predefined entities.</summary>
    public static class PredefinedGuids
    {
        public static readonly NamedEntity DISCOUNT_TYPE_ROUNDING_PRICE_PER_UNIT_GUID =
            new NamedEntity(new Guid("a3b1c2d4-0001-4000-8000-000000000001"), "Rounding of price per unit");

        public static readonly NamedEntity DISCOUNT_TYPE_ROUNDING_DOWN_GUID =
            new NamedEntity(new Guid("a3b1c2d4-0001-4000-8000-000000000002"), "Rounding down");
    }

    public enum BraratroCard51SearchScope
    {
        CardNumber,
        CardTrack,
        Phone,
        PaymentToken,
        Code,
        Email,
    }

    public class BraratroCard51Settings : Entity
    {
    }

    public class DeliveryExternalCourierServiceData
    {
        public string ServiceName { get; set; }

        public string CourierName { get; set; }

        public string CourierPhone { get; set; }
    }
}
