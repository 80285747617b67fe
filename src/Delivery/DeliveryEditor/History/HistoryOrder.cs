/*
 * A top-level history row for one past delivery order: it has no parent, holds the order total,
 * and shows its date as day.month.year.
 */
using System;

namespace Brarovo.Plugin.Delivery.Delivery.DeliveryEditor.History
{
	internal class HistoryOrder : HistoryOrderItemBase
	{
		internal HistoryOrder(Guid id, DateTime dateTime, decimal sum)
			: base(id, Guid.Empty, sum, "")
		{
			DateTime = dateTime;
		}

		public DateTime DateTime { get; protected set; }

		public override string Title { get { return DateTime.ToString("dd.MM.yyyy"); } }

		public override bool CanEditComment { get { return true; } }
	}
}
