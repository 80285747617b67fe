// Stand-in for the back-office host's delivery-restriction texts (Brarovo.Common.DeliveryRestrictions.Properties.Resources).
namespace Brarovo.Common.DeliveryRestrictions.Properties
{
    public static class Resources
    {
        /// <summary>{0}: the address as it was sent to geocoding.</summary>
        public static string AddressIsIncorrect => "The address \"{0}\" could not be found. Check it.";
    }
}
