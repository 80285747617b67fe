using System.Collections.Generic;
using System.Linq;
using Brarovo.Plugin.Delivery.Delivery.DeliveryEditor.OrderRecords;
using Brarovo.Plugin.Delivery.Discounts;

namespace Brarovo.Plugin.Delivery.Services
{
	internal sealed partial class DiscountsService
	{
		/// <summary>
		/// Применяет обычные (процентные) скидки к каждой позиции заказа. Для позиции берётся тот порядок
		/// применения скидок, который даёт наибольшую скидку; при равенстве решает порядок типов скидок.
		/// </summary>
		private static IEnumerable<AppliedDiscountItem> ApplyRegularDiscounts(IList<BaseDiscountCardItem> discountItems, IEnumerable<OrderItemRecordBase> orderEntries)
		{
			return orderEntries
				.SelectMany(orderEntry => GetOrders(discountItems)
					.Select(items => new DiscountsSequence(items))
					.Select(sequence =>
					{
						sequence.Calculate(orderEntry);
						return sequence;
					})
					.Where(sequence => !sequence.IsEmpty)
					.OrderByDescending(sequence => sequence.DiscountSum)
					.ThenBy(sequence => sequence)
					.Take(1)
					.SelectMany(sequence => sequence.GetDiscountSums(orderEntry)))
				.GroupBy(discountSum => discountSum.First, discountSum => discountSum.Second)
				.Select(group => group.Key.Apply(group.ToDictionary(sum => sum.First, sum => sum.Second)))
				.ToList();
		}

		/// <summary>
		/// Все порядки, в которых можно применить скидки.
		/// </summary>
		private static IEnumerable<IEnumerable<BaseDiscountItem>> GetOrders(IList<BaseDiscountCardItem> discountItems)
		{
			if (discountItems.Count == 0)
			{
				return new[] { Enumerable.Empty<BaseDiscountItem>() };
			}

			return discountItems.SelectMany(first => GetOrders(discountItems.Where(item => !ReferenceEquals(item, first)).ToList())
				.Select(rest => new BaseDiscountItem[] { first }.Concat(rest)));
		}
	}
}
