/*
 * Computes how much of a delivery order can be paid with a Plastek payment. Items are split into
 * the configured replenishment product and all other items, and each group is totalled with
 * discounts; other payments cover the replenishment part first, and only their surplus lowers the
 * Plastek amount. The exact variant counts all other non-empty payments, the maximum variant only
 * non-cash ones.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Brarovo.Data;
using Brarovo.Framework.Common;
using Brarovo.Plugin.Delivery.Delivery.DeliveryEditor.OrderRecords;
using Brarovo.Plugin.Delivery.Discounts;
using Brarovo.Plugin.Delivery.Services;

namespace Brarovo.Plugin.Delivery.Delivery
{
	internal static class DeliveryOrderEditRecordPlastekExtensions
	{
		private static SplittedSums SplitSum(this DeliveryOrderEditRecord deliveryOrderEditRecord)
		{
			if (deliveryOrderEditRecord == null)
			{
				throw new ArgumentNullException("deliveryOrderEditRecord");
			}

			List<OrderItemRecordBase> itemsWithoutPlastekReplenish, plastekReplenishItems;
			// When no replenishment product is configured, every item and modifier falls into the
			// non-replenishment list.
			deliveryOrderEditRecord.ItemRecords.GetAllItemsAndModifiers()
				.Split(i => CurrentPlastekSettings.ReplenishProduct != null && Equals(i.Product, CurrentPlastekSettings.ReplenishProduct),
					out plastekReplenishItems, out itemsWithoutPlastekReplenish);

			// Both totals use the same discounts and payments, differing only in the item list.
			var itemsWithoutPlastekReplenishSum = ServiceFactory.Instance.DiscountsService.CalculateSumWithDiscount(
				itemsWithoutPlastekReplenish, deliveryOrderEditRecord.DiscountItems.ToList(), deliveryOrderEditRecord.PaymentItemRecords.GetNotEmpty().ToList(),
				deliveryOrderEditRecord.DeliveryTerminal, deliveryOrderEditRecord.CanEdit);

			var plastekReplenishItemsSum = ServiceFactory.Instance.DiscountsService.CalculateSumWithDiscount(
				plastekReplenishItems, deliveryOrderEditRecord.DiscountItems.ToList(), deliveryOrderEditRecord.PaymentItemRecords.GetNotEmpty().ToList(),
				deliveryOrderEditRecord.DeliveryTerminal, deliveryOrderEditRecord.CanEdit);

			return new SplittedSums(itemsWithoutPlastekReplenishSum, plastekReplenishItemsSum);
		}

		public static decimal CalcPlastekPaymentExactSum(this DeliveryOrderEditRecord deliveryOrderEditRecord,
			DeliveryPaymentItemRecord excludeFromCalculation)
		{
			if (deliveryOrderEditRecord == null)
			{
				throw new ArgumentNullException("deliveryOrderEditRecord");
			}

			if (excludeFromCalculation == null)
			{
				throw new ArgumentNullException("excludeFromCalculation");
			}

			var
				splittedSums = deliveryOrderEditRecord.SplitSum();

			// The payment being edited is excluded so its own current sum does not reduce the
			// amount it is asked to cover.
			var
				tendered = deliveryOrderEditRecord.PaymentItemRecords.GetNotEmptyExclude(excludeFromCalculation).Sum(pi => pi.Sum);
			var
				change = Math.Max(tendered - splittedSums.PlastekReplenishItemsSum, 0m);
			// Example: other items 1000, replenishment 300, other payments 500 give change 200 and
			// result 800; payments of 1300 or more give 0.
			var
				result = Math.Max(splittedSums.ItemsWithoutPlastekReplenishSum - change, 0m);

			return result;
		}

		public static decimal CalcPlastekPaymentMaxSum(this DeliveryOrderEditRecord deliveryOrderEditRecord,
			DeliveryPaymentItemRecord excludeFromCalculation)
		{
			if (deliveryOrderEditRecord == null)
			{
				throw new ArgumentNullException("deliveryOrderEditRecord");
			}

			if (excludeFromCalculation == null)
			{
				throw new ArgumentNullException("excludeFromCalculation");
			}

			var
				splittedSums = deliveryOrderEditRecord.SplitSum();

			// Cash payments are ignored here, so with the 500 above paid in cash, tendered is 0
			// and the maximum is 1000 while the exact sum is 800.
			var
				tendered = deliveryOrderEditRecord.PaymentItemRecords.GetNotEmptyExclude(excludeFromCalculation).
					Where(pi => pi.BasePaymentType.PaymentGroup != PaymentGroup.CASH).Sum(pi => pi.Sum);
			var
				change = Math.Max(tendered - splittedSums.PlastekReplenishItemsSum, 0m);
			var
				result = Math.Max(splittedSums.ItemsWithoutPlastekReplenishSum - change, 0m);

			return result;
		}

		/// <summary>
		/// Immutable pair of discounted totals produced by SplitSum.
		/// </summary>
		private sealed class SplittedSums
		{
			private readonly decimal itemsWithoutPlastekReplenishSum;
			private readonly decimal plastekReplenishItemsSum;

			public decimal ItemsWithoutPlastekReplenishSum
			{
				get { return itemsWithoutPlastekReplenishSum; }
			}

			public decimal PlastekReplenishItemsSum
			{
				get { return plastekReplenishItemsSum; }
			}

			public SplittedSums(decimal itemsWithoutPlastekReplenishSum, decimal plastekReplenishItemsSum)
			{
				this.itemsWithoutPlastekReplenishSum = itemsWithoutPlastekReplenishSum;
				this.plastekReplenishItemsSum = plastekReplenishItemsSum;
			}
		}
	}
}
