/*
 * Snapshot of one price-list entry copied from its DTO, with the schedule taken from the change
 * document when one is given. Category lookups fall back to the base values when no category is
 * passed or the category has no entry of its own.
 */
using System;
using System.Collections.Generic;
using Brarovo.Data;

namespace Brarovo.Plugin.Delivery.Delivery
{
	public class SimplePriceListItem
	{
		public SimplePriceListItem(PriceListItemKey key, PriceListItemDto dto, TreeMenuChangeDocumentHeaderDto document)
		{
			Key = key;
			DateTo = dto.DateTo;
			Price = dto.Price;
			Included = dto.Included;
			Id = dto.Id;
			PricesForCategories = dto.PricesForCategories;
			IncludedForCategories = dto.IncludedForCategories;
			PeriodScheduleInfo = document == null ? null : document.Schedule;
		}

		public PriceListItemKey Key { get; private set; }

		public DateTime? DateTo { get; private set; }

		public decimal? Price { get; private set; }

		public bool Included { get; private set; }

		public Guid Id { get; private set; }

		public Dictionary<Guid, decimal> PricesForCategories { get; private set; }

		public Dictionary<Guid, bool> IncludedForCategories { get; private set; }

		public PeriodScheduleInfo PeriodScheduleInfo { get; private set; }

		public decimal GetPriceForCategory(ClientPriceCategory category)
		{
			if (category == null)
			{
				return Price ?? 0;
			}

			// Example: base price 100 with a category override of 80 gives 80 for that category; a
			// category without an override gets 100, and a missing base price gives 0.
			return PricesForCategories.ContainsKey(category.Id) ? PricesForCategories[category.Id] : (Price ?? 0);
		}

		public bool IsIncludedForCategory(ClientPriceCategory category)
		{
			if (category == null)
			{
				return Included;
			}

			// An entry for the category overrides Included either way, including turning it off.
			return IncludedForCategories.ContainsKey(category.Id) ? IncludedForCategories[category.Id] : Included;
		}

		/// <summary>
		/// Equal when either Id or Key matches. The hash is constant, since no narrower value is
		/// shared by every pair of items that are equal by Id or by Key.
		/// </summary>
		public override bool Equals(object obj)
		{
			var other = obj as SimplePriceListItem;
			if (other == null)
			{
				return false;
			}

			return Id == other.Id || Key.Equals(other.Key);
		}

		public override int GetHashCode()
		{
			return 0;
		}
	}
}
