/*
 * Holds the Card 5 integration settings as one lazily created instance backed by an XML file. On
 * first access to Instance, CreateConfiguration runs MigrateConfigFileIfNeeded, then loads the
 * current file. It falls back to a new object with default values when the load yields null, and
 * calls InstanceSave on the result. The operation timeout is kept as a TimeSpan but is read from
 * and written to XML through a string property that validates it.
 */
namespace Brarovo.Plugin.Delivery.Configuration
{
    using System;
    using System.IO;
    using System.Xml.Serialization;

    using Brarovo.Common;

    using log4net;

    /// <summary>
    /// Конфигурация интеграции с Карта 5. <para/>
    /// Сейчас, когда в delivery понадобилась интеграция только в одну сторону, → 
    /// это приняло такой вид. <para/>
    /// </summary>
    public sealed class BraratroCard5Configuration : BaseConfig
    {
        /// <summary>
        /// Used only by MigrateConfigFileIfNeeded, to find and rename a file left under the old
        /// name.
        /// </summary>
        private const string ObsoleteConfigFileName = "braratroCard5.config.xml";
        private const string ConfigFileName = "Brarovo.Card5.config.xml";

        /// <summary>
        /// With the default thread-safe mode of Lazy&lt;T&gt;, CreateConfiguration runs only once,
        /// on the first read of Instance, and every later read returns the same object.
        /// </summary>
        private static readonly Lazy<BraratroCard5Configuration> LazyInstance =
            new Lazy<BraratroCard5Configuration>(CreateConfiguration);

        /// <summary>
        /// Despite the name, this is a TimeSpan of 15 seconds. It is used both as the initial value
        /// and as the fallback for a bad or negative config string.
        /// </summary>
        private static readonly TimeSpan DefaultOperationTimeoutInSeconds = TimeSpan.FromSeconds(15);

        private TimeSpan operationTimeoutInSeconds = DefaultOperationTimeoutInSeconds;

        /// <summary>
        /// Starts at 10 and keeps that value unless a loaded config sets another one.
        /// </summary>
        private int? logThrottleThresholdInSeconds = 10;

        private BraratroCard5Configuration()
        {
                
        }

        /// <summary>
        ///  Singleton instance
        /// </summary>
        public static BraratroCard5Configuration Instance
        {
            get
            {
                return LazyInstance.Value;
            }
        }

        private static BraratroCard5Configuration CreateConfiguration()
        {
            // Migration has to come first. Otherwise the load would miss the old file, a default
            // file would be saved under the new name, and the old settings would never be migrated
            // because the current file would then exist.
            MigrateConfigFileIfNeeded();
            BraratroCard5Configuration configuration = InstanceLoad<BraratroCard5Configuration>(ConfigFileName);

            if (configuration == null)
            {
                configuration = new BraratroCard5Configuration();
            }

            // Saved even after a successful load, so the file is rewritten with the values as they
            // stand after parsing and defaulting.
            configuration.InstanceSave(ConfigFileName);

            return configuration;
        }

        private static void MigrateConfigFileIfNeeded()
        {
            try
            {
                string currentPath = GetConfigFullPath(ConfigFileName);
                string obsoletePath = GetConfigFullPath(ObsoleteConfigFileName);

                // Renames only when the old file exists and the new one doesn't, so an existing
                // current file is never overwritten.
                if (File.Exists(obsoletePath) && !File.Exists(currentPath))
                {
                    // File.Move throws IOException if the target appeared after the check. The
                    // catch below logs it and loading then goes on with whatever is at the current
                    // path.
                    File.Move(obsoletePath, currentPath);
                    log.Info($"Migrated obsolete config file from '{ObsoleteConfigFileName}' to '{ConfigFileName}'");
                }
            }
            catch (IOException e)
            {
                log.Warn($"Failed to migrate config file from '{ObsoleteConfigFileName}' to '{ConfigFileName}': {e}");
            }
            catch (UnauthorizedAccessException e)
            {
                log.Warn($"No access to migrate config file from '{ObsoleteConfigFileName}' to '{ConfigFileName}': {e}");
            }
        }

        /// <summary>
        /// Адрес сервера braratroCard
        /// </summary>
        [XmlElement("PosServerAddress")]
        public string PosServerAddress { get; set; }

        /// <summary>
        /// Таймаут операции
        /// </summary>
        [XmlIgnore]
        public TimeSpan OperationTimeoutInSeconds
        {
            get
            {
                return operationTimeoutInSeconds;
            }

            private set
            {
                operationTimeoutInSeconds = value;
            }
        }

        /// <summary>
        /// The string setter falls back to 15 seconds on unparsable or negative text. "00:00:30"
        /// gives 30 seconds, "-00:00:05" gives 15 seconds, and a bare "30" is parsed by TimeSpan as
        /// 30 days.
        /// </summary>
        [XmlElement("OperationTimeoutInSeconds")]
        public string OperationTimeoutInSecondsString
        {
            get
            {
                // TimeSpan.ToString yields text like "00:00:15", which the setter's TryParse reads
                // back unchanged.
                return OperationTimeoutInSeconds.ToString();
            }

            set
            {
                TimeSpan configValue;
                OperationTimeoutInSeconds = !TimeSpan.TryParse(value, out configValue) || configValue < TimeSpan.Zero
                    ? DefaultOperationTimeoutInSeconds
                    : configValue;
            }
        }

        [XmlElement("LogThrottleThresholdInSeconds")]
        public int? LogThrottleThresholdInSeconds
        {
            get
            {
                return logThrottleThresholdInSeconds;
            }

            set
            {
                logThrottleThresholdInSeconds = value;
            }
        }
    }
}
