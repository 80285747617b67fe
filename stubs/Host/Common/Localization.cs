// Stand-in for the back-office host's localization helper (Brarovo.Common.LocalizationHelper).
using System.Globalization;

namespace Brarovo.Common
{
    public static class LocalizationHelper
    {
        /// <summary>The name of the culture the user interface runs in, e.g. "en-US".</summary>
        public static string CultureName => CultureInfo.CurrentUICulture.Name;
    }
}
