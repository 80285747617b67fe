// Stand-in for the back-office host's currency helpers (Brarovo.Framework.Common.Currency):
// money is rounded to the current currency's minimum denomination.
using System;
using System.Globalization;

namespace Brarovo.Framework.Common.Currency
{
    public static class CurrencyHelper
    {
        public static decimal CurrentCurrencyMinimumDenomination { get; set; } = 0.01m;

        public static int CurrentCurrencyFractionalPartLength => Math.Max(0, -(int)Math.Floor(Math.Log10((double)CurrentCurrencyMinimumDenomination)));

        /// <summary>How many decimal places a sum has.</summary>
        public static int GetMoneyPrecision() => CurrentCurrencyFractionalPartLength;

        public static string GuiCurrencyName { get; set; } = "USD";

        /// <summary>Rounds to the minimum denomination: to the nearest one, or up where roundUp is set.</summary>
        public static decimal CurrencySpecificMoneyRound(this decimal value, bool roundUp = false)
        {
            var units = value / CurrentCurrencyMinimumDenomination;
            units = roundUp ? Math.Ceiling(units) : Math.Round(units, MidpointRounding.AwayFromZero);
            return units * CurrentCurrencyMinimumDenomination;
        }

        /// <summary>The sum as text; withCurrency appends the currency's name.</summary>
        public static string MoneyToString(this decimal value, bool withCurrency = false) =>
            value.ToString("N" + CurrentCurrencyFractionalPartLength, CultureInfo.CurrentCulture) + (withCurrency ? " " + GuiCurrencyName : string.Empty);
    }
}
