// Stand-in for the back-office host's phone display formats (Brarovo.Common.src.FormatProviders): a phone number
// shown in international form ("+" and digit groups), or with all but its last four digits hidden.
using System;
using System.Linq;

namespace Brarovo.Common.src.FormatProviders
{
    /// <summary>Shows a phone number as "+" and its digits in groups: +7 999 123 45 67.</summary>
    public class PhoneToInternationalFormatProvider : IFormatProvider, ICustomFormatter
    {
        public static PhoneToInternationalFormatProvider Instance { get; } = new PhoneToInternationalFormatProvider();

        public object GetFormat(Type formatType) => formatType == typeof(ICustomFormatter) ? this : null;

        public string Format(string format, object arg, IFormatProvider formatProvider) => FormatPhone(Convert.ToString(arg));

        internal static string FormatPhone(string phone)
        {
            var digits = new string((phone ?? string.Empty).Where(char.IsDigit).ToArray());
            if (digits.Length < 7)
                return phone ?? string.Empty;
            var national = digits.Length > 10 ? digits.Substring(digits.Length - 10) : digits;
            var country = digits.Substring(0, digits.Length - national.Length);
            var groups = national.Length == 10
                ? new[] { national.Substring(0, 3), national.Substring(3, 3), national.Substring(6, 2), national.Substring(8, 2) }
                : new[] { national };
            return (country.Length > 0 ? "+" + country + " " : (phone.TrimStart().StartsWith("+") ? "+" : string.Empty)) + string.Join(" ", groups);
        }
    }

    /// <summary>Shows a phone number in international form with every digit but the last four as "*".</summary>
    public class HiddenPhoneToInternationalFormatProvider : IFormatProvider, ICustomFormatter
    {
        public static HiddenPhoneToInternationalFormatProvider Instance { get; } = new HiddenPhoneToInternationalFormatProvider();

        public object GetFormat(Type formatType) => formatType == typeof(ICustomFormatter) ? this : null;

        public string Format(string format, object arg, IFormatProvider formatProvider)
        {
            var shown = PhoneToInternationalFormatProvider.FormatPhone(Convert.ToString(arg));
            var digitsLeft = shown.Count(char.IsDigit);
            return new string(shown.Select(c => char.IsDigit(c) && digitsLeft-- > 4 ? '*' : c).ToArray());
        }
    }
}
