using System;
using Brarovo.Framework.Common;

namespace Brarovo.Plugin.Delivery.BraratroCard5.Helpers
{
    /// <summary>
    /// Вспомогательный класс для работы с данными аутентификации.
    /// </summary>
    public static class AuthDataHelper
    {
        private const int SymbolsOnCardToShow = 4;
        
        /// <summary>
        /// Возвращает строку с карточкой в замаскированном виде.
        /// </summary>
        /// <param name="cardNumber">Номер карты.</param>
        /// <returns>Замаскированный номер карты.</returns>
        public static string GetMaskedCard(this string cardNumber)
        {
            // Null and empty input both give an empty string.
            if (cardNumber.IsNullOrEmpty())
            {
                return String.Empty;
            }

            var sufNumbers = cardNumber.Length - SymbolsOnCardToShow;
            // Numbers of four characters or fewer are returned unmasked, since masking them would
            // hide nothing or everything.
            if (sufNumbers <= 0)
            {
                return cardNumber;
            }

            // Only the last four characters stay visible, and the output length matches the input.
            // For example, "1234567890" becomes "******7890".
            return cardNumber.Substring(sufNumbers).PadLeft(cardNumber.Length, '*');
        }
    }
}
