// Stand-in for the back-office host's small framework helpers (Brarovo.Framework.Common): dictionary, time-span
// and date helpers, UI length limits, the designer check, the server connection state (UpdateManager) and, in
// Brarovo.Framework.Localization, the UI culture.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;

namespace Brarovo.Framework.Common
{
    public static class DictionaryHelper
    {
        /// <summary>The value under key, or the type's default when there is none.</summary>
        public static TValue GetOrDefault<TKey, TValue>(IDictionary<TKey, TValue> dictionary, TKey key) =>
            dictionary.TryGetValue(key, out var value) ? value : default(TValue);
    }

    public static class TimeConverter
    {
        /// <summary>The span as "1 h 05 min"; <paramref name="skipZeroParts"/> leaves out zero hours or minutes ("45 min").</summary>
        public static string TimeSpanFormat(this TimeSpan value, bool skipZeroParts)
        {
            var sign = value < TimeSpan.Zero ? "-" : string.Empty;
            value = value.Duration();
            var hours = (int)value.TotalHours;
            if (skipZeroParts && hours == 0)
                return sign + value.Minutes + " min";
            if (skipZeroParts && value.Minutes == 0)
                return sign + hours + " h";
            return string.Format(CultureInfo.CurrentCulture, "{0}{1} h {2:D2} min", sign, hours, value.Minutes);
        }

        /// <summary>The moment rounded to the nearest whole minute.</summary>
        public static DateTime RoundToMinutes(this DateTime value) =>
            new DateTime((value.Ticks + TimeSpan.TicksPerMinute / 2) / TimeSpan.TicksPerMinute * TimeSpan.TicksPerMinute, value.Kind);
    }

    /// <summary>Lengths the host's editors allow.</summary>
    public static class CommonConstants
    {
        public const int MaxCustomerOpinionLength = 1000;

        public const int MaxGuestNameLength = 100;
    }

    public static class VsHelper
    {
        /// <summary>Whether the code runs inside a forms designer.</summary>
        public static bool IsDesigntime => LicenseManager.UsageMode == LicenseUsageMode.Designtime;
    }

    /// <summary>The state of the connection to the back-office server.</summary>
    public sealed class UpdateManager
    {
        private UpdateManager()
        {
        }

        public static UpdateManager INSTANCE { get; } = new UpdateManager();

        /// <summary>Whether the last server exchange worked; null before the first one.</summary>
        public bool? IsConnected { get; private set; }

        /// <summary>Raised when the connection state changes: (error, the exception of the failure or null).</summary>
        public event Action<bool, Exception> ConnectionStatusChanged;

        /// <summary>Records the outcome of a server exchange (the server stand-in reports it).</summary>
        public void ReportConnectionStatus(bool error, Exception exception)
        {
            var changed = IsConnected != !error;
            IsConnected = !error;
            if (changed)
                ConnectionStatusChanged?.Invoke(error, exception);
        }
    }
}

namespace Brarovo.Framework.Localization
{
    using System.Globalization;

    public static class Localizer
    {
        /// <summary>The culture the user interface runs in.</summary>
        public static CultureInfo Culture => CultureInfo.CurrentUICulture;
    }
}
