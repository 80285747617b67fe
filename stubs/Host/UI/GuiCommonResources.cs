// Stand-in for the back-office host's shared interface texts (Brarovo.GuiCommon.Properties.Resources).
namespace Brarovo.GuiCommon.Properties
{
    public static class Resources
    {
        public static string DeliveryDisplayStatus_Unprocessed => "Unprocessed";

        public static string DeliveryDisplayStatus_Unconfirmed => "Unconfirmed";

        public static string DeliveryDisplayStatus_WaitCooking => "Waiting for cooking";

        public static string DeliveryDisplayStatus_ReadyForCooking => "Ready for cooking";

        public static string DeliveryDisplayStatus_CookingStarted => "Cooking";

        public static string DeliveryDisplayStatus_CookingCompleted => "Cooked";

        public static string DeliveryDisplayStatus_Waiting => "Waiting";

        public static string DeliveryDisplayStatus_OnWay => "On the way";

        public static string DeliveryDisplayStatus_Delivered => "Delivered";

        public static string DeliveryDisplayStatus_Closed => "Closed";

        public static string DeliveryDisplayStatus_Cancelled => "Cancelled";

        public static string NameCaption => "Name";

        public static string Code => "Code";

        public static string Description => "Description";

        public static string GroupsHierarchy => "Groups";

        public static string Category => "Category";

        /// <summary>{0}: what looks wrong, {1}: a line break.</summary>
        public static string ConfirmDataIsCorrect => "{0}{1}Are the data correct?";

        /// <summary>{0}: the customer's name, {1}: why the customer is in the black list.</summary>
        public static string CustomerAddressIsInBlackListContinueConfirmationFormat =>
            "The address belongs to {0}, who is in the black list: {1}\nContinue?";

        public static string ErrorWhileTryShowChromiumBrowser => "The map browser could not be shown.";

        public static string CurrentOSVersionMaybeNotSupportedMaps => "Maps may not work on this version of the operating system.";

        public static string GoogleMapsApiKeyNotSet => "The Google Maps API key is not set.";

        public static string CannotFindDeliveryTerminalByDeliveryZone => "No delivery terminal serves this delivery zone.";

        public static string DeliveryRegionsMapHtmlNoInternetConnectionError => "There is no internet connection.";

        public static string DeliveryRegionsMapHtmlLoadMapServerError => "The map server could not be reached.";

        public static string DeliveryRegionsMapHtmlGeocodingError => "The address could not be found on the map.";

        public static string DeliveryRegionsMapHtmlLoadingProgressText => "Loading the map…";
    }
}
