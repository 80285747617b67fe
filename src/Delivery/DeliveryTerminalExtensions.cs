/*
 * Picks the time zone used for a delivery terminal's dates and reports whether it had to fall back
 * to the machine's local zone.
 */
using System;
using Brarovo.Data;
using Brarovo.Plugin.Delivery.TimeZones;

namespace Brarovo.Plugin.Delivery.Delivery
{
    internal static class DeliveryTerminalExtensions
    {
        public static DeliveryTerminalDateTimeProviderCreationResult GetDateTimeProvider(this DeliveryTerminal deliveryTerminal)
        {
            // With no terminal or no configured zone, the local zone is used and FallbackToLocal
            // stays false; this case is not reported as a failure.
            if (deliveryTerminal == null || deliveryTerminal.TimeZoneInfo == null)
            {
                return new DeliveryTerminalDateTimeProviderCreationResult(new DeliveryTerminalDateTimeProvider(TimeZoneInfo.Local));
            }

            var result = DeliveryTerminalDateTimeProvider.Create(deliveryTerminal.TimeZoneInfo.WindowsId);

            if (result != null)
            {
                return new DeliveryTerminalDateTimeProviderCreationResult(result);
            }

            // Only here is FallbackToLocal true: a zone was configured, but Create returned null
            // for its WindowsId.
            return new DeliveryTerminalDateTimeProviderCreationResult(new DeliveryTerminalDateTimeProvider(TimeZoneInfo.Local), true);
        }
    }
}
