/*
 * Flattens delivery orders into one read-only list for the history grid. Orders are taken newest
 * delivery date first. For each order, the list first gets the compound rows built from items that
 * share an aggregation id, then plain dishes, each followed by its modifiers, and finally the
 * order row itself, whose sum is accumulated from those items.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Brarovo.Data;
using Brarovo.Framework.Common;

namespace Brarovo.Plugin.Delivery.Delivery.DeliveryEditor.History
{
	internal class HistoryOrdersModel : IHistoryItemsModel
	{
		internal HistoryOrdersModel(IEnumerable<DeliveryOrder> deliveryOrders)
		{
			var orders = new List<HistoryOrderItemBase>();

			foreach (var deliveryOrder in deliveryOrders.OrderByDescending(p => p.DeliveryDate))
			{
				decimal sum = 0M;

				// Groups with a null aggregation id are dropped here and handled as regular items
				// below.
				foreach (var orderItem in deliveryOrder.Items.GroupBy(i => i.OrderItemsAggregationId).Where(g => g.Key.HasValue))
				{
					var splittedOrderItems = GetSplittedOrderItem(orderItem, deliveryOrder.Id).ToArray();
					splittedOrderItems.ForEach(i => sum += i.Sum);
					orders.AddRange(splittedOrderItems);
				}

				// Items that have a ComboId but no aggregation id are neither listed nor added to
				// the order sum.
				var regularItems = deliveryOrder.Items.Where(i => !i.ComboId.HasValue && !i.OrderItemsAggregationId.HasValue);
				foreach (var orderItemDish in regularItems)
				{
					var dish = new HistoryOrderItemDish(orderItemDish, deliveryOrder.Id, orderItemDish.Comment);
					orders.Add(dish);

					foreach (var modifier in orderItemDish.Modifiers)
					{
						var orderModifier = new HistoryOrderItemModifier(modifier, orderItemDish.Id);
						orders.Add(orderModifier);
						sum += modifier.Sum;
					}
					sum += orderItemDish.Sum;
				}
				var order = new HistoryOrder(deliveryOrder.Id, deliveryOrder.GetCookingStartTime(), sum);
				orders.Add(order);
			}

			Orders = orders.AsReadOnly();
		}

        /// <summary>
        /// A group may hold one or two pieces and throws if it holds more. The main piece is sorted
        /// first, so a two-piece item becomes part1 = main and part2 = the other. Common modifiers
        /// are read from the main piece only.
        /// </summary>
        private static IEnumerable<HistoryOrderItemBase> GetSplittedOrderItem(IEnumerable<DeliveryOrderItem> items, Guid? parentId = null)
        {
            var matchItems = items as DeliveryOrderItem[] ?? items.ToArray();
            if (matchItems.Length > 2)
                throw new InvalidOperationException();

            var splittedItv = matchItems.OrderBy(o => o.MainPiece ? 0 : 1).ToArray();

            var isSplitted = splittedItv.Length == 2;

            var part1 = new HistoryOrderItemCompoundComponent(splittedItv[0], isSplitted);
            HistoryOrderItemCompoundComponent part2 = null;

            if (isSplitted)
            {
                part2 = new HistoryOrderItemCompoundComponent(splittedItv[1], isSplitted);
            }

            var commonModifiers = splittedItv[0].Modifiers.Where(m => m.Common);

            var resultItem = new HistoryOrderItemCompound(splittedItv.First().OrderItemsAggregationId.GetValueOrDefault(), part1, part2, commonModifiers);

            // The constructor always passes the order id, so compound rows are parented to their
            // order.
            if (parentId.HasValue)
                resultItem.ParentId = parentId.Value;

            return resultItem.GetItemWithAllChildren();
        }

        public IList<HistoryOrderItemBase> Orders { get; }

        private IEnumerable<IHistoryItemBase> items;

        /// <summary>
        /// The list is built on first access and then reused.
        /// </summary>
        public IEnumerable<IHistoryItemBase> Items { get { return items ?? (items = Orders.ToList()); } }
	}
}
