// Stand-in for the back-office host's settings (Brarovo.Common: RmsConfig, UserConfig, Config;
// Brarovo.Common.Properties: the host's common texts and application settings). The XML
// configs are read from the host's config folder; without a file their defaults apply.
using System;
using Brarovo.Common.Services.DeliveryServices.DeliveryDelayPrediction;

namespace Brarovo.Common
{
    /// <summary>The back office's own settings (config/rms.config).</summary>
    public class RmsConfig : BaseConfig
    {
        private const string FileName = "rms.config";
        private static readonly Lazy<RmsConfig> instance = new Lazy<RmsConfig>(() => InstanceLoad<RmsConfig>(FileName) ?? new RmsConfig());

        public string GoogleMapsApiKey { get; set; } = string.Empty;

        public DeliveryDelayPredictionServiceMode DeliveryDelayPredictionMode { get; set; } = DeliveryDelayPredictionServiceMode.ONLY_MESSAGE;

        public static string GetGoogleMapsApiKey() => instance.Value.GoogleMapsApiKey;

        public static DeliveryDelayPredictionServiceMode GetDeliveryDelayPredictionMode() => instance.Value.DeliveryDelayPredictionMode;
    }

    /// <summary>The current user's settings (config/user.config).</summary>
    public class UserConfig : BaseConfig
    {
        private const string FileName = "user.config";
        private static readonly Lazy<UserConfig> instance = new Lazy<UserConfig>(() => InstanceLoad<UserConfig>(FileName) ?? new UserConfig());

        public static UserConfig Instance => instance.Value;

        /// <summary>Whether generated HTML pages (maps) are also written to the home folder for debugging.</summary>
        public bool DebugHtml { get; set; }
    }

    /// <summary>The back office's switches for what its screens show.</summary>
    public static class Config
    {
        /// <summary>Whether lists show sums and totals.</summary>
        public static bool DeliveryAggregationFieldsVisible => true;
    }
}

namespace Brarovo.Common.Properties
{
    using System.IO;

    /// <summary>The host's application settings.</summary>
    public sealed class Settings
    {
        public static Settings Default { get; } = new Settings();

        /// <summary>The host's home folder (where it keeps its files).</summary>
        public string HomePath => AppDomain.CurrentDomain.BaseDirectory;
    }

    /// <summary>The host's common interface texts.</summary>
    public static class Resources
    {
        public static string ChangeDeliveryTime => "Change delivery time";

        public static string CloseWithoutSave => "Close without saving";

        public static string IgnorePrediction => "Ignore the prediction";

        public static string DeliveryDelayPrediction => "Delivery delay prediction";

        /// <summary>{0}: why there is no prediction.</summary>
        public static string DeliveryDelayPredictionMessageFormat => "The delivery delay could not be predicted: {0}\nSave the order anyway?";

        /// <summary>{0}: predicted delivery time, {1}: cooking time left, {2}: time on the way, {3}: predicted delivery time.</summary>
        public static string DeliveryDelayPredictionMsgFormat =>
            "The order is likely to be late: it is predicted to arrive at {0}.\nCooking will take {1} more, the way {2}.\nChange the delivery time to {3}?";

        public static string DeliveryPredictionDateFormat => "HH:mm";
    }
}

namespace Brarovo.Common.Services.DeliveryServices.DeliveryDelayPrediction
{
    /// <summary>Whether the back office predicts delivery delays and tells the operator.</summary>
    public enum DeliveryDelayPredictionServiceMode
    {
        DISABLED,
        ONLY_MESSAGE,
    }
}
