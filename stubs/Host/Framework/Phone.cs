// Stand-in for the back-office host's phone-number helpers (Brarovo.Framework.Common.Phone): a number
// is normalized to "+" and its digits, with the country code put in front when it is missing.
using System.Linq;
using System.Text.RegularExpressions;

namespace Brarovo.Framework.Common.Phone
{
    public static class PhoneUtils
    {
        private static readonly Regex NormalizedPhone = new Regex(@"^\+\d{7,15}$");

        /// <summary>
        /// "+" and the number's digits; a number written without "+" gets the country code in front
        /// (its leading trunk zero dropped) unless it already starts with it.
        /// </summary>
        public static string Normalize(string phone, string cultureName, string cityCode = null, string countryPhoneCode = null)
        {
            if (string.IsNullOrWhiteSpace(phone))
                return phone;
            var digits = new string(phone.Where(char.IsDigit).ToArray());
            var country = new string((countryPhoneCode ?? string.Empty).Where(char.IsDigit).ToArray());
            if (!phone.TrimStart().StartsWith("+") && country.Length > 0 && !digits.StartsWith(country))
                digits = country + (cityCode ?? string.Empty) + digits.TrimStart('0');
            return "+" + digits;
        }

        /// <summary>The normalized number with its country code ("+" and the code) written as the replacement (a dialling prefix).</summary>
        public static string NormalizeWithCountryCodeReplacement(string phone, string cultureName, string cityCode, string countryPhoneCode, string replacement)
        {
            var normalized = Normalize(phone, cultureName, cityCode, countryPhoneCode);
            var code = GetNormalizedCountryCode(countryPhoneCode, cultureName);
            return normalized != null && code != null && normalized.StartsWith(code)
                ? replacement + normalized.Substring(code.Length)
                : normalized;
        }

        /// <summary>The country code as a normalized number starts with it ("+7"); null without a code.</summary>
        public static string GetNormalizedCountryCode(string countryPhoneCode, string cultureName)
        {
            var digits = new string((countryPhoneCode ?? string.Empty).Where(char.IsDigit).ToArray());
            return digits.Length == 0 ? null : "+" + digits;
        }

        /// <summary>The prefix a number dialled inside the country starts with instead of the country code ("8" for 7, else "0"); null without a code.</summary>
        public static string GetNotNormalizedCountryCode(string countryPhoneCode, string cultureName)
        {
            var digits = new string((countryPhoneCode ?? string.Empty).Where(char.IsDigit).ToArray());
            return digits.Length == 0 ? null : digits == "7" ? "8" : "0";
        }

        /// <summary>Whether the text is a normalized phone number.</summary>
        public static bool IsMatch(string normalizedPhone) => normalizedPhone != null && NormalizedPhone.IsMatch(normalizedPhone);

        public static bool Validate(string phone, string cultureName, string cityCode, string countryPhoneCode) =>
            IsMatch(Normalize(phone, cultureName, cityCode, countryPhoneCode));
    }
}
