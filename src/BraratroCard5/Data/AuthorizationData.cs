/*
 * Serializable pair of a guest credential and the kind of search that found it, turned into a
 * display line for the authorization. Card numbers and tracks are masked through AuthDataHelper
 * before being placed into their resource formats, a phone is formatted unmasked, and a payment
 * token is returned as it is.
 */
using System;
using Brarovo.Plugin.Delivery.BraratroCard5.Helpers;
using Brarovo.Plugin.Delivery.Properties;

namespace Brarovo.Plugin.Delivery.BraratroCard5.Data
{
    /// <summary>
    /// Данные для авторизации гостя
    /// </summary>
    [Serializable]
    public sealed class AuthorizationData
    {
        /// <summary>
        /// Найденная в базе карта
        /// </summary>
        public string Credential { get; set; }

        /// <summary>
        /// Тип поиска данных об авторизованном госте
        /// </summary>
        public SearchScope SearchScope { get; set; }

        /// <summary>
        /// Возвращает строковое описание авторизации
        /// </summary>
        /// <returns>Строковое описание авторизации</returns>
        public string GetDescription()
        {
            switch (SearchScope)
            {
                case SearchScope.CardNumber:
                    return string.Format(Resources.SearchScopeCardNumber, AuthDataHelper.GetMaskedCard(Credential));
                case SearchScope.CardTrack:
                    return string.Format(Resources.SearchScopeCardTrack, AuthDataHelper.GetMaskedCard(Credential));
                case SearchScope.Phone:
                    return string.Format(Resources.SearchScopePhone, Credential);
                case SearchScope.PaymentToken:
                    return Credential;
                // Reserved and any value outside the enum throw instead of producing a
                // description.
                case SearchScope.Reserved:
                    throw new InvalidOperationException("SearchScope.Reserved should not be used.");
                default:
                    throw new ArgumentOutOfRangeException(
                        string.Format("Unexpected SearchScope: {0}.", SearchScope));
            }
        }
    }
}
