using Brarovo.Plugin.Delivery.BraratroCard5.Data;
using Quarimex.Pos.Contracts.Data.Guests;

namespace Brarovo.Plugin.Delivery.BraratroCard5.Data.Converters
{
    /// <summary>
    /// Конвертер из класса ReferrerInfo, полученного из API в класс ReferrerInfo, используемый в Braratro
    /// </summary>
    public static class ReferrerInfoConverter
    {
        /// <summary>
        /// Конвертирует объект ReferrerInfo, полученный по API в объект ReferrerInfo, используемый в Braratro.
        /// Если ReferrerInfo null, возвращает null
        /// </summary>
        /// <param name="info"> Конвертируемый ReferrerInfo</param>
        /// <returns>Конвертированный ReferrerInfo</returns>
        public static CustomerReferrerInfo FromApi(this ReferrerInfo info)
        {
            // A missing referrer gives null so callers can pass absent API data straight through.
            if (info == null)
                return null;

            return new CustomerReferrerInfo(info.Phone, info.Email, info.FullName);
        }
    }
}
