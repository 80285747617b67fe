/*
 * Pairs a delivery terminal's id and name with the zone and priority of one restriction item,
 * fixed at construction.
 */
using System;
using JetBrains.Annotations;
using Brarovo.Data;
using Brarovo.Common.Services.DeliveryServices.Restrictions;
using Brarovo.Framework.Data;

namespace Brarovo.Plugin.Delivery.Delivery
{
	/// <summary>
	///     Wrapper over <see cref="DeliveryTerminal"/> with priority.<br/>
	///     Contains polygon which terminal serves.
	/// </summary>
	public class AllowedDeliveryTerminal
	{
		/// <summary>
		/// Source values are read once here, so later changes to the terminal or restriction are
		/// not reflected.
		/// </summary>
		public AllowedDeliveryTerminal([NotNull] DeliveryTerminal terminal, [NotNull] IDeliveryRestrictionItem restriction)
		{
			PoligonName = restriction.Zone;
			TerminalId = terminal.Id;
			Priority = restriction.Priority;
			TerminalName = terminal.Name;
		}

		public string TerminalName { get; private set; }

		public Guid TerminalId { get; private set; }

		public string PoligonName { get; private set; }

		/// <summary>
		/// Taken from the restriction rather than the terminal, so one terminal may carry different
		/// priorities per zone.
		/// </summary>
		public int Priority { get; private set; }

	}
}
