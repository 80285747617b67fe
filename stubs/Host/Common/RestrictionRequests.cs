// Stand-in for the back-office host's delivery-restriction requests (Brarovo.Common.DeliveryRestrictions.Restrictions):
// what an order is checked with (its address for the external assignation service, its items, sum, date, terminal)
// and the outcome of the check (CheckConditionResult).
using System;
using System.Globalization;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Brarovo.Common.Services.DeliveryServices.Restrictions;

namespace Brarovo.Common.DeliveryRestrictions.Restrictions
{
    /// <summary>An order's address as the restriction check and the external assignation service take it.</summary>
    public sealed class AssignationAddress
    {
        public AssignationAddress(string city, Guid streetId, string street, string house, string building, string index, string geocodingAddress)
        {
            City = city;
            StreetId = streetId;
            Street = street;
            House = house;
            Building = building;
            Index = index;
            GeocodingAddress = geocodingAddress;
        }

        public string City { get; }

        public Guid StreetId { get; }

        public string Street { get; }

        public string House { get; }

        public string Building { get; }

        public string Index { get; }

        /// <summary>The address text sent to geocoding.</summary>
        public string GeocodingAddress { get; }

        public override string ToString() => string.Join("|", City, StreetId, Street, House, Building, Index, GeocodingAddress);
    }

    public sealed class AssignationOrderItemModifier
    {
        public AssignationOrderItemModifier(Guid id, string name, decimal amount)
        {
            Id = id;
            Name = name;
            Amount = amount;
        }

        public Guid Id { get; }

        public string Name { get; }

        public decimal Amount { get; }

        public override string ToString() => string.Join("|", Id, Name, Amount.ToString(CultureInfo.InvariantCulture));
    }

    public sealed class AssignationOrderItem
    {
        public AssignationOrderItem(Guid id, string name, decimal amount, AssignationOrderItemModifier[] modifiers)
        {
            Id = id;
            Name = name;
            Amount = amount;
            Modifiers = modifiers ?? new AssignationOrderItemModifier[0];
        }

        public Guid Id { get; }

        public string Name { get; }

        public decimal Amount { get; }

        public AssignationOrderItemModifier[] Modifiers { get; }

        public override string ToString() =>
            string.Join("|", Id, Name, Amount.ToString(CultureInfo.InvariantCulture), string.Join(";", Modifiers.Select(m => m.ToString())));
    }

    /// <summary>An order as the restriction check sees it: where, when, what and for how much.</summary>
    public class DeliveryRestrictionsRequest
    {
        public Guid DeliveryId { get; set; }

        public Guid OrderId { get; set; }

        public bool IsCourierDelivery { get; set; }

        /// <summary>The courier address; null for a pickup order.</summary>
        public AssignationAddress DeliveryAddress { get; set; }

        public Brarovo.Data.DeliveryRestrictions DeliveryRestrictions { get; set; }

        public DateTime DeliveryDate { get; set; }

        /// <summary>The order sum the minimum sums are checked against (without automatic additions and discounts).</summary>
        public decimal DeliverySum { get; set; }

        public decimal DiscountSum { get; set; }

        public bool IsReplicationConfigured { get; set; }

        public long SelfServiceDeliveryDuration { get; set; }

        public OrderLocation OrderLocation { get; set; }

        public AssignationOrderItem[] OrderItems { get; set; } = new AssignationOrderItem[0];

        /// <summary>The terminal's own delivery duration, used instead of the rule's where set.</summary>
        public long? OverrideTerminalDeliveryDurationInMinutes { get; set; }

        public Guid OrderTypeId { get; set; }
    }

    /// <summary>An order checked against the restrictions of one terminal.</summary>
    public class DeliveryCheckRestrictionsRequest : DeliveryRestrictionsRequest
    {
        public Guid DeliveryTerminalId { get; set; }

        public bool IsCallCenter { get; set; }

        public Guid DepartmentId { get; set; }

        /// <summary>
        /// A hash of everything the check depends on (SHA-1, hexadecimal): the same request against the same
        /// restrictions gives the same hash, so an order that did not change need not be checked again.
        /// </summary>
        public string CalculateHash()
        {
            var text = string.Join("\n",
                DeliveryId, OrderId, IsCourierDelivery, DeliveryAddress, DeliveryRestrictions?.Id,
                DeliveryDate.ToString("o", CultureInfo.InvariantCulture), DeliverySum.ToString(CultureInfo.InvariantCulture),
                DiscountSum.ToString(CultureInfo.InvariantCulture), DeliveryTerminalId, IsReplicationConfigured, IsCallCenter, DepartmentId,
                SelfServiceDeliveryDuration, OrderLocation?.Latitude.ToString(CultureInfo.InvariantCulture),
                OrderLocation?.Longitude.ToString(CultureInfo.InvariantCulture), string.Join(";", OrderItems.Select(i => i.ToString())),
                OverrideTerminalDeliveryDurationInMinutes, OrderTypeId);
            using (var sha = SHA1.Create())
                return string.Concat(sha.ComputeHash(Encoding.UTF8.GetBytes(text)).Select(b => b.ToString("x2")));
        }
    }

    /// <summary>The outcome of checking an order against a terminal's restrictions.</summary>
    public sealed class CheckConditionResult
    {
        public bool Allow { get; set; }

        /// <summary>Why the order may not be delivered; null where it may.</summary>
        public string Error { get; set; }

        /// <summary>The rule that lets the order be delivered.</summary>
        public IDeliveryRestrictionItem AllowedItem { get; set; }

        public long? DeliveryDurationInMinutes { get; set; }

        public long? DefaultTerminalDeliveryDurationInMinutes { get; set; }

        /// <summary>The hash of the request that was checked (see <see cref="DeliveryCheckRestrictionsRequest.CalculateHash"/>).</summary>
        public string DeliveryRestrictionsRequestHash { get; set; }

        /// <summary>Where the address lies, as geocoding found it.</summary>
        public OrderLocation Location { get; set; }

        /// <summary>The address's id at the external assignation service.</summary>
        public string AddressExternalId { get; set; }

        /// <summary>An allowed outcome that says nothing more (the last check still holds).</summary>
        public static CheckConditionResult CreateAllow() => new CheckConditionResult { Allow = true };

        public static CheckConditionResult CreateRefuse(string error) => new CheckConditionResult { Error = error };
    }
}
