/*
 * Maps two different search-scope enums, the general SearchScope and BraratroCard51SearchScope,
 * onto the single Quarimex UserSearchScope used by the API, one case at a time. Both maps are
 * plain one-to-one switches with no fallback value, so an unmapped input throws instead of being
 * silently changed.
 */
using System;
using System.ComponentModel;
using Brarovo.Data;

namespace Brarovo.Plugin.Delivery.BraratroCard5.Data.Converters
{
    /// <summary>
    /// Конвертер типов поиска пользователя к API
    /// </summary>
    public static class UserSearchScopeConverter
    {
        /// <summary>
        /// Конверитровать тип поиска пользователя к API.
        /// </summary>
        /// <param name="userSearchScope">Тип поиска пользователя.</param>
        /// <returns>Тип поиска пользователя для API.</returns>
        public static Quarimex.Pos.Contracts.Data.UserSearchScope ToApi(this SearchScope userSearchScope)
        {
            // Each SearchScope member is mapped to the API member of the same name, including
            // Reserved.
            switch (userSearchScope)
            {
                case SearchScope.CardNumber:
                    return Quarimex.Pos.Contracts.Data.UserSearchScope.CardNumber;

                case SearchScope.CardTrack:
                    return Quarimex.Pos.Contracts.Data.UserSearchScope.CardTrack;

                case SearchScope.Phone:
                    return Quarimex.Pos.Contracts.Data.UserSearchScope.Phone;

                case SearchScope.PaymentToken:
                    return Quarimex.Pos.Contracts.Data.UserSearchScope.PaymentToken;

                case SearchScope.Reserved:
                    return Quarimex.Pos.Contracts.Data.UserSearchScope.Reserved;

                // Any value without a case, such as a new enum member or a value cast from an
                // integer, throws ArgumentOutOfRangeException here; a new SearchScope member needs
                // its own case.
                default:
                    throw new ArgumentOutOfRangeException("Unexpected userSearchScope: " + userSearchScope);
            }
        }

        /// <summary>
        /// Конвертировать тип поиска гостя к API.
        /// </summary>
        /// <param name="searchScope">Тип поиска гостя.</param>
        /// <returns>Тип поиска гостя для API.</returns>
        /// <exception cref="InvalidEnumArgumentException">Бросается - если тип поиска пользователя неизвестен.</exception>
        public static Quarimex.Pos.Contracts.Data.UserSearchScope ToApi(this BraratroCard51SearchScope searchScope)
        {
            // Same pattern for the BraratroCard51 enum, but it has no Reserved case.
            switch (searchScope)
            {
                case BraratroCard51SearchScope.CardNumber:
                    return Quarimex.Pos.Contracts.Data.UserSearchScope.CardNumber;

                case BraratroCard51SearchScope.CardTrack:
                    return Quarimex.Pos.Contracts.Data.UserSearchScope.CardTrack;

                case BraratroCard51SearchScope.Phone:
                    return Quarimex.Pos.Contracts.Data.UserSearchScope.Phone;

                case BraratroCard51SearchScope.PaymentToken:
                    return Quarimex.Pos.Contracts.Data.UserSearchScope.PaymentToken;

                // This is the only case where the names differ: Code maps to ExternalCode.
                case BraratroCard51SearchScope.Code:
                    return Quarimex.Pos.Contracts.Data.UserSearchScope.ExternalCode;

                // An unmapped value throws InvalidEnumArgumentException carrying the parameter
                // name, the numeric value and the enum type.
                default:
                    throw new InvalidEnumArgumentException(nameof(searchScope), (int)searchScope, typeof(BraratroCard51SearchScope));
            }
        }
    }
}
