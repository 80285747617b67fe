/*
 * Holds the date-time provider created for a delivery terminal, together with a flag that tells
 * whether the local time zone was used because the terminal's own zone could not be resolved.
 */
using System;
using Brarovo.Plugin.Delivery.TimeZones;

namespace Brarovo.Plugin.Delivery.Delivery
{
    internal sealed class DeliveryTerminalDateTimeProviderCreationResult
    {
        public DeliveryTerminalDateTimeProvider DateTimeProvider
        {
            get;
            private set;
        }

        public bool FallbackToLocal
        {
            get;
            private set;
        }

        public DeliveryTerminalDateTimeProviderCreationResult(DeliveryTerminalDateTimeProvider dateTimeProvider, bool fallbackToLocal = false)
        {
            // The provider is required, so DateTimeProvider is never null.
            if (dateTimeProvider == null)
            {
                throw new ArgumentNullException("dateTimeProvider");
            }

            DateTimeProvider = dateTimeProvider;
            FallbackToLocal = fallbackToLocal;
        }
    }
}
