/*
 * Holds delivery timeouts, the delivery refresh interval and some editor and display limits as one
 * lazily created instance backed by "Delivery.config.xml". CreateDeliveryConfiguration loads the
 * file, uses a fresh object with field defaults when the load yields null, and calls InstanceSave
 * on the result. Each timeout is a TimeSpan marked XmlIgnore and paired with a string property
 * that carries it in XML. The string property turns text that can't be parsed, or that is
 * negative, back into that timeout's default.
 */
namespace Brarovo.Plugin.Delivery.Configuration
{
    using System;
    using System.Xml.Serialization;

    using Brarovo.Common;

    /// <summary>
    /// Delivery configuration.
    /// </summary>
    public class DeliveryConfiguration : BaseConfig
    {
        private const string ConfigurationName = "Delivery.config.xml";

        /// <summary>
        /// The default Lazy&lt;T&gt; mode is thread-safe, so CreateDeliveryConfiguration runs once,
        /// on the first read of Instance.
        /// </summary>
        private static readonly Lazy<DeliveryConfiguration> instance =
            new Lazy<DeliveryConfiguration>(CreateDeliveryConfiguration);

        /// <summary>
        /// These defaults (processing 5 minutes, confirming 15 minutes, update 1 minute) are used
        /// both as the starting field values and as the fallbacks in the string setters.
        /// </summary>
        private static readonly TimeSpan defaultDeliveryProcessingTimeout = TimeSpan.FromMinutes(5);
        private static readonly TimeSpan defaultDeliveryConfirmingTimeout = TimeSpan.FromMinutes(15);
        private static readonly TimeSpan defaultDeliveryUpdateInterval = TimeSpan.FromMinutes(1);

        private TimeSpan deliveryUpdateInterval = defaultDeliveryUpdateInterval;
        private TimeSpan deliveryProcessingTimeout = defaultDeliveryProcessingTimeout;
        private TimeSpan deliveryConfirmingTimeout = defaultDeliveryConfirmingTimeout;
        /// <summary>
        /// Starting value, kept unless the loaded config supplies another.
        /// </summary>
        private int maxDisplayableTimeLeftTillDelivery = 360;
        /// <summary>
        /// Starting value of 7, kept unless the loaded config supplies another.
        /// </summary>
        private int deliveryEditControlCacheMaxSize = 7;

        /// <summary>
        /// True unless the loaded config sets it to false.
        /// </summary>
        private bool validateEmptyAddress = true;

        /// <summary>
        /// Initializes a new instance of the <see cref="DeliveryConfiguration" /> class.
        /// </summary>
        private DeliveryConfiguration()
        {
        }

        /// <summary>
        /// Получает singleton instance.
        /// </summary>
        public static DeliveryConfiguration Instance
        {
            get
            {
                return instance.Value;
            }
        }

        /// <summary>
        /// Флаг, указывающий на необходимость отключить back-кеши
        /// в тех местах, где есть подозрения, что back-кеш устарел или отлажен некорректно. Back-кеши используются для
        /// улучшения производительности.
        /// </summary>
        public bool DisableBackCaches { get; set; }

        /// <summary>
        /// Получает или устанавливает DeliveryProcessingTimeout.
        /// </summary>
        [XmlIgnore]
        public TimeSpan DeliveryProcessingTimeout
        {
            get
            {
                return deliveryProcessingTimeout;
            }

            // Private, so outside this class the value can only change through
            // DeliveryProcessingTimeoutString.
            private set
            {
                deliveryProcessingTimeout = value;
            }
        }

        /// <summary>
        /// For example, "00:10:00" gives 10 minutes, while "abc", null or "-00:01:00" give the
        /// 5-minute default. Zero is accepted, because only values below TimeSpan.Zero fall back.
        /// </summary>
        [XmlElement("DeliveryProcessingTimeout")]
        public string DeliveryProcessingTimeoutString
        {
            get
            {
                // Reads the field directly, which gives the same value as the TimeSpan property.
                return deliveryProcessingTimeout.ToString();
            }

            set
            {
                TimeSpan configValue;
                DeliveryProcessingTimeout = !TimeSpan.TryParse(value, out configValue) || configValue < TimeSpan.Zero
                    ? defaultDeliveryProcessingTimeout
                    : configValue;
            }
        }

        /// <summary>
        /// Получает DeliveryConfirmingTimeout.
        /// </summary>
        [XmlIgnore]
        public TimeSpan DeliveryConfirmingTimeout
        {
            get
            {
                return deliveryConfirmingTimeout;
            }

            private set
            {
                deliveryConfirmingTimeout = value;
            }
        }

        /// <summary>
        /// Follows the same rule with a 15-minute fallback. For example, "00:20:00" is kept and "x"
        /// becomes 15 minutes.
        /// </summary>
        [XmlElement("DeliveryConfirmingTimeout")]
        public string DeliveryConfirmingTimeoutString
        {
            get
            {
                return deliveryConfirmingTimeout.ToString();
            }

            set
            {
                TimeSpan configValue;
                DeliveryConfirmingTimeout = !TimeSpan.TryParse(value, out configValue) || configValue < TimeSpan.Zero
                    ? defaultDeliveryConfirmingTimeout
                    : configValue;
            }
        }

        /// <summary>
        /// Получает или устанавливает DeliveryUpdateInterval.
        /// </summary>
        [XmlIgnore]
        public TimeSpan DeliveryUpdateInterval
        {
            get
            {
                return deliveryUpdateInterval;
            }

            // Unlike the other timeouts, this setter is public and takes any value. The
            // non-negative check is applied only when the value comes through
            // DeliveryUpdateIntervalString.
            set
            {
                deliveryUpdateInterval = value;
            }
        }

        /// <summary>
        /// Falls back to 1 minute on unparsable or negative text. For example, "00:00:30" gives 30
        /// seconds, while "-00:00:30" gives 1 minute.
        /// </summary>
        [XmlElement("DeliveryUpdateInterval")]
        public string DeliveryUpdateIntervalString
        {
            get
            {
                return DeliveryUpdateInterval.ToString();
            }

            set
            {
                TimeSpan configValue;
                DeliveryUpdateInterval = !TimeSpan.TryParse(value, out configValue) || configValue < TimeSpan.Zero
                    ? defaultDeliveryUpdateInterval
                    : configValue;
            }
        }

        /// <summary>
        /// Stored as given, with no validation.
        /// </summary>
        [XmlElement("ValidateEmptyAddress")]
        public bool ValidateEmptyAddress
        {
            get
            {
                return validateEmptyAddress;
            }

            set
            {
                validateEmptyAddress = value;
            }
        }

        /// <summary>
        /// Stored as given, with no range check.
        /// </summary>
        [XmlElement("MaxDisplayableTimeLeftTillDelivery")]
        public int MaxDisplayableTimeLeftTillDelivery
        {
            get
            {
                return maxDisplayableTimeLeftTillDelivery;
            }

            set
            {
                maxDisplayableTimeLeftTillDelivery = value;
            }
        }

        /// <summary>
        /// Stored as given, with no range check, so zero or negative values pass through.
        /// </summary>
        [XmlElement("DeliveryEditControlCacheMaxSize")]
        public int DeliveryEditControlCacheMaxSize
        {
            get
            {
                return deliveryEditControlCacheMaxSize;
            }

            set
            {
                deliveryEditControlCacheMaxSize = value;
            }
        }

        /// <summary>
        /// Runs once through the Lazy field.
        /// </summary>
        private static DeliveryConfiguration CreateDeliveryConfiguration()
        {
            DeliveryConfiguration deliveryConfiguration = InstanceLoad<DeliveryConfiguration>(ConfigurationName);

            // A null result from InstanceLoad means the defaults from the field initializers are
            // used.
            if (deliveryConfiguration == null)
            {
                deliveryConfiguration = new DeliveryConfiguration();
            }

            // Saved on every creation, so the file always reflects the values in effect after
            // parsing and defaulting.
            deliveryConfiguration.InstanceSave(ConfigurationName);

            return deliveryConfiguration;
        }
    }
}
