// Stand-in for the back-office host's company settings (Brarovo.Framework.Common.CompanySetup and
// Brarovo.Common.CompanySetup.Corporation): the call-centre department, replication and the
// corporation's address system and rounding settings. The server stand-in sets them.
using Brarovo.Framework.Data;

namespace Brarovo.Common.CompanySetup
{
    /// <summary>How the corporation writes addresses.</summary>
    internal enum AddressSystem
    {
        /// <summary>City, street and house.</summary>
        Legacy,

        /// <summary>Free address lines with a city.</summary>
        City,

        /// <summary>International address lines without a post code.</summary>
        InternationalNoPostCode,

        /// <summary>International address lines.</summary>
        International,
    }

    public sealed class Corporation
    {
        internal AddressSystem AddressSystem { get; set; }

        /// <summary>Whether an order's total is rounded down to whole units for guests.</summary>
        public static bool RoundCostForGuests { get; internal set; }

        /// <summary>Whether prices per unit are rounded for guests.</summary>
        public static bool RoundPricePerUnitForGuests { get; internal set; }

        public bool UseAddressSystemLegacy() => AddressSystem == AddressSystem.Legacy;

        public bool UseAddressNewFormat() => AddressSystem != AddressSystem.Legacy;

        public bool UseAddressCity() => AddressSystem == AddressSystem.City;

        public bool UseAddressIntNoPostCode() => AddressSystem == AddressSystem.InternationalNoPostCode;

        public bool UseAddressInternational() => AddressSystem == AddressSystem.International;
    }
}

namespace Brarovo.Framework.Common
{
    public sealed class CompanySetup
    {
        public static CompanySetup INSTANCE { get; } = new CompanySetup();

        public static Brarovo.Common.CompanySetup.Corporation Corporation { get; } = new Brarovo.Common.CompanySetup.Corporation();

        public static bool IsReplicationConfigured { get; internal set; }

        /// <summary>The department the call centre works in.</summary>
        public DepartmentEntity Department { get; internal set; }
    }
}
