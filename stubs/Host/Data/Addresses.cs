// Stand-in for the back-office host's address entities (Brarovo.Data): cities, regions, streets, customer and delivery addresses.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Brarovo.Data
{
    public class City : NamedEntity
    {
        /// <summary>The city's phone codes, separated by ';'.</summary>
        public string PhoneCodes { get; set; }
    }

    /// <summary>A district of the delivery area.</summary>
    public class Region : NamedEntity
    {
    }

    public class Street : NamedEntity
    {
        /// <summary>Raised by the server each time it stores the street.</summary>
        public int Revision { get; set; }

        public City City { get; set; }

        /// <summary>A street without a name (a placeholder).</summary>
        public bool IsEmpty => string.IsNullOrWhiteSpace(Name);
    }

    /// <summary>A range of house numbers of a street (e.g. the houses a zone covers).</summary>
    public class HousesRange
    {
    }

    /// <summary>What a customer's address and an order's address have in common.</summary>
    public interface IAddress
    {
        string Line1 { get; }

        string Line2 { get; }

        Street Street { get; }

        Region Region { get; }

        string Index { get; }

        string House { get; }

        string Building { get; }

        string Flat { get; }

        string Entrance { get; }

        string Floor { get; }

        string Doorphone { get; }

        string AdditionalInfo { get; }

        string ExternalCartographyId { get; }

        /// <summary>The first address line: the stored one, or one made of street, house and building.</summary>
        string GetOrCalculateLine1(bool preferFullAddress = true);

        /// <summary>The second address line, made of flat, entrance, floor and doorphone.</summary>
        string CalculateLine2();
    }

    /// <summary>The parts of an address and the lines made of them.</summary>
    public abstract class AddressBase : IAddress
    {
        protected AddressBase() { }

        protected AddressBase(
            string line1,
            string line2,
            string house,
            string building,
            string flat,
            string entrance,
            string floor,
            string doorphone,
            string additionalInfo,
            Street street,
            Region region,
            string externalCartographyId,
            string index)
        {
            Line1 = line1;
            Line2 = line2;
            House = house;
            Building = building;
            Flat = flat;
            Entrance = entrance;
            Floor = floor;
            Doorphone = doorphone;
            AdditionalInfo = additionalInfo;
            Street = street;
            Region = region;
            ExternalCartographyId = externalCartographyId;
            Index = index;
        }

        public string Line1 { get; set; }

        public string Line2 { get; set; }

        public Street Street { get; set; }

        public Region Region { get; set; }

        public string Index { get; set; }

        public string House { get; set; }

        public string Building { get; set; }

        public string Flat { get; set; }

        public string Entrance { get; set; }

        public string Floor { get; set; }

        public string Doorphone { get; set; }

        public string AdditionalInfo { get; set; }

        public string ExternalCartographyId { get; set; }

        public string GetOrCalculateLine1(bool preferFullAddress = true)
        {
            if (!string.IsNullOrWhiteSpace(Line1))
            {
                return Line1;
            }

            var parts = new List<string>();
            if (preferFullAddress && Street?.City != null)
            {
                parts.Add(Street.City.Name);
            }

            parts.Add(Street?.Name);
            parts.Add(House);
            parts.Add(Building);
            return Join(parts);
        }

        public string CalculateLine2() => Join(new[] { Flat, Entrance, Floor, Doorphone });

        /// <summary>The second line as the black list compares it: flat, entrance and floor (a doorphone code changes).</summary>
        public string CalculateLine2ForBlackList() => Join(new[] { Flat, Entrance, Floor });

        /// <summary>The whole address on one line.</summary>
        public string AsString() => Join(new[] { Index, GetOrCalculateLine1(), CalculateLine2() });

        private static string Join(IEnumerable<string> parts) =>
            string.Join(", ", parts.Where(p => !string.IsNullOrWhiteSpace(p)).Select(p => p.Trim()));

        public override string ToString() => AsString();
    }

    /// <summary>An address a customer keeps (see <see cref="Customer.Addresses"/>).</summary>
    public class Address : AddressBase
    {
        public Address() { }

        public Address(
            bool isMainAddress,
            string line1,
            string line2,
            string house,
            string building,
            string flat,
            string entrance,
            string floor,
            string doorphone,
            string additionalInfo,
            Street street,
            Region region,
            string externalCartographyId,
            string index)
            : base(line1, line2, house, building, flat, entrance, floor, doorphone, additionalInfo, street, region, externalCartographyId, index)
        {
            IsMainAddress = isMainAddress;
        }

        public bool IsMainAddress { get; set; }

        /// <summary>An address needs a street and a house.</summary>
        public bool IsValid() => Street != null && !string.IsNullOrWhiteSpace(House);

        /// <summary>Same street, house, building and flat (blank parts count as equal).</summary>
        public bool IsAlike(Street street, string house, string building, string flat) =>
            Equals(Street, street) && Same(House, house) && Same(Building, building) && Same(Flat, flat);

        private static bool Same(string a, string b) =>
            string.Equals((a ?? string.Empty).Trim(), (b ?? string.Empty).Trim(), StringComparison.CurrentCultureIgnoreCase);
    }

    /// <summary>The address an order is delivered to (see <see cref="AbstractDeliveryOrder.Address"/>).</summary>
    public class DeliveryAddress : AddressBase
    {
        public DeliveryAddress() { }

        /// <summary>The last two arguments (the point on the map) are kept on the order itself.</summary>
        public DeliveryAddress(
            string line1,
            string line2,
            string house,
            string building,
            string flat,
            string entrance,
            string floor,
            string doorphone,
            string additionalInfo,
            Street street,
            Region region,
            string externalCartographyId,
            double? latitude,
            double? longitude)
            : base(line1, line2, house, building, flat, entrance, floor, doorphone, additionalInfo, street, region, externalCartographyId, null)
        {
        }

        /// <summary>The same address as a customer's (not main) address.</summary>
        public Address ToAddress() =>
            new Address(false, Line1, Line2, House, Building, Flat, Entrance, Floor, Doorphone, AdditionalInfo, Street, Region, ExternalCartographyId, Index);
    }
}
