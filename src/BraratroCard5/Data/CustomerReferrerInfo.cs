using Quarimex.Pos.Contracts.Data.Guests;

namespace Brarovo.Plugin.Delivery.BraratroCard5.Data
{
    /// <summary>
    /// Данные рефера клиента
    /// </summary>
    public sealed class CustomerReferrerInfo
    {
        /// <summary>
        /// Конструктор ReferrerInfo.
        /// </summary>
        /// <param name="phone">Телефон реферера в нормализованном формате (10-ти значный, без +7 или 8)</param>
        /// <param name="email">Электронный почтовый ящик реферера.</param>
        /// <param name="fullName">Имя, фамилия и отчество реферера.</param>
        public CustomerReferrerInfo(string phone, string email, string fullName)
        {
            // Values are stored as given, without checks; the phone format stated in the parameter
            // comment is not enforced.
            Phone = phone;
            Email = email;
            FullName = fullName;
        }

        /// <summary>
        /// Номер телефона в 10 значном формате
        /// </summary>
        public string Phone { get; private set; }

        /// <summary>
        /// Email
        /// </summary>
        public string Email { get; private set; }

        /// <summary>
        /// Фио
        /// </summary>
        public string FullName { get; private set; }
    }
}
