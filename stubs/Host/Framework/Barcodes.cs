// Stand-in for the back-office host's barcode helpers (Brarovo.Framework.Common.Barcodes): the EAN-8 check digit.
using System;
using System.Globalization;
using System.Linq;

namespace Brarovo.Framework.Common.Barcodes
{
    public static class BarcodeEan8
    {
        /// <summary>The check digit of the first seven digits of an EAN-8 code (weights 3,1,3,1… from the left).</summary>
        public static string GetCheckSum(string digits)
        {
            if (digits == null || digits.Length != 7 || !digits.All(char.IsDigit))
                throw new ArgumentException("An EAN-8 code has seven digits before its check digit.", nameof(digits));
            var sum = digits.Select((c, i) => (c - '0') * (i % 2 == 0 ? 3 : 1)).Sum();
            return ((10 - sum % 10) % 10).ToString(CultureInfo.InvariantCulture);
        }
    }
}
