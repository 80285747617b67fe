// Stand-in for the back-office host's discount-card helpers (Brarovo.Common.DiscountCards): finding the
// registered card with a number (a card is named by its number) and the characters a card number may hold.
using System;
using System.Linq;
using System.Text.RegularExpressions;
using Brarovo.Data;
using Brarovo.Framework.Data;

namespace Brarovo.Common.DiscountCards
{
    public static class DiscountCardSearcher
    {
        /// <summary>Of the cards with this number, the one whose type gives the biggest discount; null when there is none.</summary>
        public static DiscountCard SearchMaxDiscountCard(string cardNumber)
        {
            if (string.IsNullOrWhiteSpace(cardNumber))
                return null;
            return EntityManager.INSTANCE.GetAllNotDeleted<DiscountCard>(card => string.Equals(card.Name, cardNumber.Trim(), StringComparison.OrdinalIgnoreCase))
                .OrderByDescending(card => card.Type?.Percent ?? decimal.MinValue)
                .FirstOrDefault();
        }

        /// <summary>The type of <see cref="SearchMaxDiscountCard"/>'s card, or null.</summary>
        public static DiscountCardType SearchMaxDiscountType(string cardNumber) => SearchMaxDiscountCard(cardNumber)?.Type;
    }

    public static class CardUtils
    {
        /// <summary>Matches a text made of hexadecimal digits only.</summary>
        public static Regex HexadecimalSymbolsRegex { get; } = new Regex("^[0-9A-Fa-f]+$");
    }
}
