// Stand-in for the back-office host's licence server client (Brarovo.Common.Licensing.LicenseServiceInstance,
// Brarovo.UI.Common.Helpers.ConnectionCheckHelper) and its module ids (LicenseModuleId, BrarovoServerModule).
// This licence server ALWAYS REFUSES: no module is ever present and no connection slot is ever granted.
// No key, setting, date, flag, file or environment variable changes that answer, and there is no switch
// to add one. Code behind a licence check is tried from behind it (construct the guarded class directly).
using log4net;

namespace Brarovo.Common.Licensing
{
    /// <summary>Licensed modules of the front/back-office product family.</summary>
    public enum LicenseModuleId
    {
        IIKO_QSR,
        IIKO_DELIVERY,
    }

    /// <summary>The host's licence service. It refuses every module.</summary>
    public sealed class LicenseServiceInstance
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof(LicenseServiceInstance));

        private LicenseServiceInstance()
        {
        }

        public static LicenseServiceInstance Instance { get; } = new LicenseServiceInstance();

        /// <summary>Always false: no module is licensed.</summary>
        public bool IsModulePresent(LicenseModuleId moduleId)
        {
            Log.InfoFormat("Licence module {0} is not present.", moduleId);
            return false;
        }

        /// <summary>Always false: no server module is licensed.</summary>
        public bool IsModulePresent(Brarovo.Licensing.Common.DataModel.BrarovoServerModule module)
        {
            Log.InfoFormat("Licence server module {0} is not present.", module);
            return false;
        }

        /// <summary>Gives back a connection slot; as none is ever granted, there is nothing to give back.</summary>
        public static void ReleaseLicenseConnection(int licenseId)
        {
            Log.DebugFormat("Licence connection {0} released (none was held).", licenseId);
        }
    }
}

namespace Brarovo.Licensing.Common.DataModel
{
    /// <summary>Licensed modules of the back-office server.</summary>
    public enum BrarovoServerModule
    {
        Delivery,
    }
}

namespace Brarovo.UI.Common.Helpers
{
    /// <summary>Checks for a licence connection slot. It never gets one.</summary>
    public static class ConnectionCheckHelper
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof(ConnectionCheckHelper));

        /// <summary>
        /// Always false: no connection slot is held and none is granted. Nothing is shown to the user
        /// (the caller decides what to do without the slot); the refusal is logged.
        /// </summary>
        public static bool CheckExistingConnectionOrGetNew(int licenseId, bool showMessage = true)
        {
            Log.InfoFormat("Licence connection {0} refused.", licenseId);
            return false;
        }
    }
}

namespace Brarovo.Common.Licensing
{
    /// <summary>Features the licence enables only in some regions.</summary>
    public enum RegionalFeatureId
    {
        UAE_ADDRESSING_SYSTEM,
    }

    public static class RegionalFeatureIdExtensions
    {
        /// <summary>Always false: the licence server allows no regional feature.</summary>
        public static bool IsFeatureAllowed(this RegionalFeatureId feature) => false;
    }
}

namespace Brarovo.Licensing.Core
{
    using System.Collections.Generic;

    /// <summary>Names of the licence modules whose connection slots the programs ask for.</summary>
    public static class ModuleId
    {
        private static readonly Dictionary<int, string> Names = new Dictionary<int, string>
        {
            { 1400, "Delivery" },
            { 21011219, "Loyalty card sale to go" },
        };

        public static string GetName(int moduleId) => Names.TryGetValue(moduleId, out var name) ? name : moduleId.ToString();
    }
}

namespace Brarovo.Licensing.Core.Properties
{
    /// <summary>The licence client's texts.</summary>
    public static class Resources
    {
        public static string RestrictionCannotGetConnection => "No licence connection is free for {0}";
    }
}
