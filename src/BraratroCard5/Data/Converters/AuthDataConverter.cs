using Brarovo.Data;

namespace Brarovo.Plugin.Delivery.BraratroCard5.Data.Converters
{
    /// <summary>
    /// Конвертер данных клиента к API.
    /// </summary>
    public static class AuthDataConverter
    {
        /// <summary>
        /// Конвертация данных клиента к API.
        /// </summary>
        /// <param name="authorizationData">Данные авторизации клиента.</param>
        /// <returns>Данные клиента для использования в методах API.</returns>
        public static Quarimex.Pos.Contracts.Data.AuthData ToApi(this AuthorizationData authorizationData)
        {
            // Unlike the overload below, this one has no null check, so a null argument fails when
            // its properties are read. Use the other overload where null input must map to null.
            return new Quarimex.Pos.Contracts.Data.AuthData(authorizationData.Credential, authorizationData.SearchScope.ToApi());
        }

        /// <summary>
        /// Конвертация данных клиента к API.
        /// </summary>
        /// <param name="authorizationData">Данные авторизации клиента.</param>
        /// <returns>Данные клиента для использования в методах API.</returns>
        public static Quarimex.Pos.Contracts.Data.AuthData ToApi(this BraratroCard51AuthorizationData authorizationData)
        {
            // A missing authorization maps to a null API object, not an exception, so callers must
            // handle a null result.
            if (authorizationData == null)
            {
                return null;
            }

            return new Quarimex.Pos.Contracts.Data.AuthData(authorizationData.Credential, authorizationData.SearchScope.ToApi());
        }
    }
}
