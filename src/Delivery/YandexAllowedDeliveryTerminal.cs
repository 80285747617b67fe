/*
 * Pairs a delivery terminal's id and name with the zone name and priority of a restriction that
 * allows it.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using Brarovo.Data;
using Brarovo.Common.Services.DeliveryServices.Restrictions;

namespace Brarovo.Plugin.Delivery.Delivery
{
    [SuppressMessage("Microsoft.Performance", "CA1812:Avoid uninstantiated internal classes", Justification = "It's entity")]
    [SuppressMessage("Microsoft.Naming", "CA1716:Identifiers should not match keywords", MessageId = "Terminal")]
    [SuppressMessage("Microsoft.Naming", "CA1716:Identifiers should not match keywords", MessageId = "Module")]
    public sealed class YandexAllowedDeliveryTerminal
    {
        public Guid TerminalId { get; private set; }
        
        public string TerminalName { get; private set; }

        public string PoligonName { get; private set; }

        public int Priority { get; private set; }

        /// <summary>
        /// Both arguments are required and are checked before any property is set. Only values are
        /// copied, so no reference to either object is kept.
        /// </summary>
        public YandexAllowedDeliveryTerminal(DeliveryTerminal terminal, IDeliveryRestrictionItem restriction)
        {
            if (terminal == null)
            {
                throw new ArgumentNullException("terminal");
            }
            if (restriction == null)
            {
                throw new ArgumentNullException("restriction");
            }

            // The Zone string of the restriction becomes PoligonName.
            PoligonName = restriction.Zone;
            Priority = restriction.Priority;

            TerminalId = terminal.Id;
            TerminalName = terminal.Name;
        }
    }
}
