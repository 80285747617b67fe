/*
 * Pairs one delivery restriction zone, by name and priority, with the map information of a
 * terminal that the zone allows.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using Brarovo.Common.Services.DeliveryServices.Restrictions;

namespace Brarovo.Plugin.Delivery.Delivery
{
    [SuppressMessage("Microsoft.Performance", "CA1812:Avoid uninstantiated internal classes", Justification = "It's entity")]
    [SuppressMessage("Microsoft.Naming", "CA1716:Identifiers should not match keywords", MessageId = "Terminal")]
    [SuppressMessage("Microsoft.Naming", "CA1716:Identifiers should not match keywords", MessageId = "Module")]
    public sealed class GoogleAllowedDeliveryTerminal
    {
        public string PoligonName { get; private set; }

        public int Priority { get; private set; }
        
        public DeliveryTerminalMapInfo TerminalMapInfo { get; private set; }

        /// <summary>
        /// Both arguments are required. Only Zone and Priority are copied from the restriction; the
        /// map info is kept as a reference.
        /// </summary>
        public GoogleAllowedDeliveryTerminal(IDeliveryRestrictionItem restriction, DeliveryTerminalMapInfo mapInfo)
        {
            if (restriction == null)
            {
                throw new ArgumentNullException("restriction");
            }

            if (mapInfo == null)
            {
                throw new ArgumentNullException("mapInfo");
            }

            // The Zone string of the restriction becomes PoligonName.
            PoligonName = restriction.Zone;
            Priority = restriction.Priority;
            TerminalMapInfo = mapInfo;
        }
    }
}
