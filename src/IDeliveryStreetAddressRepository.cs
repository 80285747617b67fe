namespace Brarovo.Plugin.Delivery
{
    using System.Collections.Generic;

    /// <summary>
    /// Тип репозитория улиц в доставках.
    /// </summary>
    public interface IDeliveryStreetAddressRepository
    {
        /// <summary>
        /// Возвращает отсортированный список адресов улиц доставок.
        /// </summary>
        IReadOnlyCollection<DeliveryStreetAddress> GetSortedDeliveryStreetAddresses();
    }
}
