/*
 * Builds a display text for an external courier service: the courier's name, alone or formatted
 * with the phone, or else the service name.
 */
using System;
using Brarovo.Data;
using Brarovo.Plugin.Delivery.Properties;

namespace Brarovo.Plugin.Delivery.Delivery
{
    public static class DeliveryExternalCourierServiceDataExtensions
    {
        public static string GetDescription(this DeliveryExternalCourierServiceData ecsData)
        {
            if (ecsData == null)
            {
                throw new ArgumentNullException("ecsData");
            }

            if (!String.IsNullOrEmpty(ecsData.CourierName))
            {
                // A phone number is only shown together with a name; a phone without a name falls
                // through to ServiceName.
                return String.IsNullOrEmpty(ecsData.CourierPhone)
                    ? ecsData.CourierName
                    : String.Format(Resources.CourierNamePhone, ecsData.CourierName, ecsData.CourierPhone);
            }

            return ecsData.ServiceName;
        }
    }
}
