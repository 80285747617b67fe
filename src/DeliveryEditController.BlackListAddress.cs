/*
 * Defines a nested value type for blacklisted delivery addresses, built from an IAddress and
 * hashed from its street, house, building and flat. The constructor requires street and house and
 * stores empty strings for a missing building or flat.
 */
namespace Brarovo.Plugin.Delivery
{
    using System;

    using Brarovo.Data;
    using Brarovo.UI.Common.Controllers;

    using Street = Brarovo.Data.Street;

    internal sealed partial class DeliveryEditController
        : CachedEntityEditController<DeliveryOrder, DeliveryOrderEditRecord>
    {
        private sealed partial class BlackListAddress
        {
            public override bool Equals(object obj)
            {
                if (obj == null)
                {
                    return false;
                }
                if (ReferenceEquals(this, obj))
                {
                    return true;
                }
                // Any other type yields false, and another BlackListAddress goes to the typed
                // Equals overload.
                return obj is BlackListAddress ? Equals((BlackListAddress)obj) : false;
            }

            public override int GetHashCode()
            {
                int result = street == null ? 0 : street.GetHashCode();
                // Each step multiplies the running value by 397 and XORs in the next field's hash,
                // with null counting as 0. For example, hashes 5 and 2 give 5*397 ^ 2 = 1987.
                result = (result * 397) ^ (house == null ? 0 : house.GetHashCode());
                result = (result * 397) ^ (building == null ? 0 : building.GetHashCode());
                result = (result * 397) ^ (flat == null ? 0 : flat.GetHashCode());
                return result;
            }

            public BlackListAddress(IAddress address)
            {
                if (address == null)
                {
                    throw new ArgumentNullException(nameof(address));
                }

                // Street and House must be present, but a null Building or Flat is allowed.
                if (address.Street == null)
                {
                    throw new ArgumentException("address.Street cannot be null.");
                }
                if (address.House == null)
                {
                    throw new ArgumentException("address.House cannot be null.");
                }

                this.street = address.Street;
                this.house = address.House;
                // A null and an empty building therefore hash alike.
                this.building = address.Building ?? string.Empty;
                this.flat = address.Flat ?? string.Empty;
            }
        }
    }
}
