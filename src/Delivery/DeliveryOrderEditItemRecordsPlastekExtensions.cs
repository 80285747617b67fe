/*
 * Finds the order records that replenish a Plastek card and totals their cost, using the product
 * from CurrentPlastekSettings.ReplenishProduct.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Brarovo.Plugin.Delivery.Delivery.DeliveryEditor.OrderRecords;

namespace Brarovo.Plugin.Delivery.Delivery
{
    internal static class DeliveryOrderEditItemRecordsPlastekExtensions
    {
        /// <summary>
        /// Возвращает сумму пополнения Пластиковой карты.
        /// </summary>
        public static decimal PlastekReplenishSum(this IEnumerable<OrderItemRecordBase> records)
        {
            // Each record adds Price × Amount. For example, records priced 500 × 1 and 100 × 2
            // give 700. When nothing matches, the sum is 0.
            return records.NotDeletedPlastekReplenishItems().Sum(i => i.Price * i.Amount);
        }

        /// <summary>
        /// Возвращает все элементы, продукт которых - Пополнения Пластиковой карты.
        /// </summary>
        public static IEnumerable<OrderItemRecordBase> NotDeletedPlastekReplenishItems(this IEnumerable<OrderItemRecordBase> records)
        {
            // The null check runs as soon as the method is called, not when the result is
            // enumerated, because this method is not an iterator.
            if (records == null) throw new ArgumentNullException("records");
            // ReplenishProduct is read here and again for each record; reading it can throw when
            // the Plastek payment system is not unique.
            return CurrentPlastekSettings.ReplenishProduct != null
                ? records.Where(r => !r.IsDeleted && Equals(r.Product, CurrentPlastekSettings.ReplenishProduct))
                : Enumerable.Empty<OrderItemRecordBase>();
        }
    }
}
