/*
 * Read-only contract exposing a customer's registration details: names, phones, email, comment and
 * an optional identifier.
 */
namespace Brarovo.Plugin.Delivery.BraratroNet
{
    public interface IBraratroNetDeliveryCustomerRegistrationInfo
    {
        string Name { get; }
        string MainPhone { get; }
        /// <summary>
        /// Nullable, so an implementation may report no identifier.
        /// </summary>
        System.Guid? Id { get; }
        string Nick { get; }
        string Surname { get; }
        string Comment { get; }
        string Email { get; }
        string[] Phones { get; }
    }
}
