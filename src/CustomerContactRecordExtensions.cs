using System.Collections.Generic;
using System.Linq;

namespace Brarovo.Plugin.Delivery
{
    internal static class CustomerContactRecordExtensions
    {
        /// <summary>
        /// Основной телефон покупателя, а если его нет — первый.
        /// </summary>
        public static CustomerPhoneRecord GetMainOrFirstData(this IEnumerable<CustomerPhoneRecord> phones)
        {
            return phones.FirstOrDefault(phone => phone.IsMain) ?? phones.FirstOrDefault();
        }

        /// <summary>
        /// Основной адрес почты покупателя, а если его нет — первый.
        /// </summary>
        public static CustomerEmailRecord GetMainOrFirstData(this IEnumerable<CustomerEmailRecord> emails)
        {
            return emails.FirstOrDefault(email => email.IsMain) ?? emails.FirstOrDefault();
        }
    }
}
