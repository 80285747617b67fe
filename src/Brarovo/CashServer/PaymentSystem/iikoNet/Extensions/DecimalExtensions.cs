using System;
using Brarovo.Framework.Common.Currency;

namespace Brarovo.CashServer.PaymentSystem.iikoNet.Extensions
{
    /// <summary>
    /// Business logic for rounding money sum in iikoNet payments.
    /// </summary>
    internal static class DecimalExtensions
    {
        /// <summary>
        /// Round the <paramref name="sum"/> by truncation to 2 decimal characters, while rounding it to the lowest currency-specific amount.
        /// </summary>
        /// <param name="sum">Current sum.</param>
        /// <returns>Rounded sum.</returns>
        public static decimal NormalizeSumForIikoNet(this decimal sum)
        {
            // Truncate to cents, never round up: 12.349 becomes 12.34, so the sum sent never
            // exceeds the one given.
            var decimals = decimal.Round(decimal.Floor(100 * sum) / 100, 2);
            var result = decimals.CurrencySpecificMoneyRound(false);

            // If the currency rounding went above the truncated sum, step one unit down so the
            // result stays at or below it, never below zero.
            return result > decimals ? Math.Max(result - decimal.One, decimal.Zero) : result;
        }

    }
}
