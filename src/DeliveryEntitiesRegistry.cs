namespace Brarovo.Plugin.Delivery
{
    /// <summary>
    /// Регистрация классов сущностей доставки в хосте
    /// </summary>
    internal static class DeliveryEntitiesRegistry
    {
        /// <summary>
        /// Nothing to register: the host's EntityManager holds the reference entities the server
        /// sends, and each revision repository reads its entities' Revision by itself.
        /// </summary>
        public static void RegisterClasses()
        {
        }
    }
}
