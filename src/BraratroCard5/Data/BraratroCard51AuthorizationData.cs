using System;
using Brarovo.Plugin.Delivery.BraratroCard5.Helpers;
using Brarovo.Plugin.Delivery.Properties;
using Brarovo.Data;

namespace Brarovo.Plugin.Delivery.BraratroCard5.Data
{
    /// <summary>
    /// Данные для авторизации гостя
    /// </summary>
    public sealed class BraratroCard51AuthorizationData
    {
        /// <summary>
        /// Найденная в базе карта
        /// </summary>
        public string Credential { get; set; }

        /// <summary>
        /// Тип поиска данных об авторизованном госте
        /// </summary>
        public BraratroCard51SearchScope SearchScope { get; set; }

        /// <summary>
        /// Возвращает строковое описание авторизации
        /// </summary>
        /// <returns>Строковое описание авторизации</returns>
        public string GetDescription()
        {
            // Card numbers and tracks are masked before display, a phone is shown in full, and a
            // payment token or a code is returned without formatting.
            switch (SearchScope)
            {
                case BraratroCard51SearchScope.CardNumber:
                    return string.Format(Resources.SearchScopeCardNumber, AuthDataHelper.GetMaskedCard(Credential));
                case BraratroCard51SearchScope.CardTrack:
                    return string.Format(Resources.SearchScopeCardTrack, AuthDataHelper.GetMaskedCard(Credential));
                case BraratroCard51SearchScope.Phone:
                    return string.Format(Resources.SearchScopePhone, Credential);
                case BraratroCard51SearchScope.PaymentToken:
                case BraratroCard51SearchScope.Code:
                    return Credential;
                default:
                    // Any scope value not listed here throws, so each new scope needs its own
                    // case.
                    throw new ArgumentOutOfRangeException(
                        string.Format("Unexpected SearchScope: {0}.", SearchScope));
            }
        }
    }
}
