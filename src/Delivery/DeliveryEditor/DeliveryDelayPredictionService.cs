using System;
using System.Collections.Generic;
using System.Linq;

using Brarovo.Common.Services.DeliveryServices.DeliveryDelayPrediction;
using Brarovo.Data;
using Brarovo.Framework.Common;
using Brarovo.Plugin.Delivery.Delivery.DeliveryEditor.OrderRecords;

namespace Brarovo.Plugin.Delivery.Delivery.DeliveryEditor
{
	internal static class DeliveryDelayPredictionService
	{
		/// <summary>
		/// Throws when the order has no delivery terminal. A null workload means prediction is not
		/// supported, and an unsuccessful result is returned.
		/// </summary>
		public static DeliveryDelayPredictionResult CalculateDeliveryDelayPrediction(DateTimeOffset now, DeliveryOrderEditRecord record,
			long deliveryDurationInMinutes, long selfServiceDeliveryDurationInMinutes)
		{
			if (record == null)
			{
				throw new ArgumentNullException("record");
			}

			if (record.DeliveryTerminal == null)
			{
				throw new NullReferenceException("Delivery terminal must be set");
			}

			var workload = ServiceClientFactory.DeliveryTerminalWorkloadService.GetDeliveryTerminalWorkload(record.DeliveryTerminal).CallSync();

			// Предсказание не поддерживается
			if (workload == null)
			{
				return DeliveryDelayPredictionResult.CreateUnsuccessResult(null);
			}

			var remainingCookingTimeForNewOrder = CalculateRemainingCookingTimeForNewOrder(record.ItemRecords, workload.IsTimePeak);

			return CommonDeliveryDelayPredictionService.CalculateDeliveryDelayPrediction(
							now, workload, remainingCookingTimeForNewOrder, deliveryDurationInMinutes, selfServiceDeliveryDurationInMinutes);
		}

		/// <summary>
		/// Вычислить оставшееся время приготовления для новых блюд в текущем заказе.
		/// </summary>
		/// <param name="deliveryItemRecords">Блюда заказа.</param>
		/// <param name="isTimePeak"><c>true</c>, если учитываем пиковое время.</param>
		/// <returns>Оставшееся время приготовления новых блюд в заказе.</returns>
		private static Dictionary<CookingPlaceType, int> CalculateRemainingCookingTimeForNewOrder(DeliveryOrderItemRecords deliveryItemRecords, bool isTimePeak)
		{
			if (deliveryItemRecords == null)
			{
				throw new ArgumentNullException("deliveryItemRecords");
			}

			// Service and rate items are excluded. For compound items, the primary component
			// decides.
			var nonDeletedItems = deliveryItemRecords.GetAllNotDeletedItems().Where(IsValidForPredictionItem);
			var nonDeletedModifiers = deliveryItemRecords.GetAllNotDeletedModifier()
				// Избегаем учета продуктов, которые "будут приготовлены вместе с главным блюдом"
				.Where(m => IsValidForPredictionItem(m) && !m.Product.CookWithMainDish);

			// Группируем по месту приготовления с учетом всех блюд и их (разворачиваем) модификаторов
			var itemsGroupedByCookingPlaceType =
				nonDeletedItems.Cast<OrderItemRecordBase>()
					.Concat(nonDeletedModifiers)
					.Select(i => new CommonForPredictionItem(i, isTimePeak))
					.GroupBy(i => i.CookingPlaceType)
					.ToDictionary(g => g.Key, g => TimeSpan.FromTicks(g.Sum(i => CalculateRemainingCookingTime(i).Ticks)));
			// Minutes are truncated per cooking place; for example, 90 seconds in total becomes 1.
			var result = itemsGroupedByCookingPlaceType.ToDictionary(p => p.Key, p => (int)p.Value.TotalMinutes);
			return result;
		}

		/// <summary>
		/// Определяет, можно ли учитывать данную позицию меню при формировании предсказания готовности.
		/// </summary>
		private static bool IsValidForPredictionItem(OrderItemRecordBase itemRecordBase)
		{
			// A compound item is judged by the type of its primary component.
			var compoundGroup = itemRecordBase as CompoundOrderItemRecord;
			var product = compoundGroup != null ? compoundGroup.PrimaryComponent.Product : itemRecordBase.Product;
			return !product.Type.In(ProductType.SERVICE, ProductType.RATE);
		}

		/// <summary>
		/// Подсчитать оставшееся время приготовления для данного продукта.
		/// </summary>
		private static TimeSpan CalculateRemainingCookingTime(CommonForPredictionItem item)
		{
			if (item == null)
			{
				throw new ArgumentNullException("item");
			}

			// Time is multiplied by the whole-unit amount. Cooking for one unit is assumed to be
			// sequential.
			return item.CookingRequiredTime.Multiply(item.Amount);
		}

		/// <summary>
		/// Класс, абстрагирующий и хранящий информацию о блюде или модификаторе, необходимую для
		/// расчета предсказания готовности.
		/// </summary>
		private sealed class CommonForPredictionItem
		{
			public CookingPlaceType CookingPlaceType { get; private set; }
			public TimeSpan CookingRequiredTime { get; private set; }
			public int Amount { get; private set; }

			public CommonForPredictionItem(OrderItemPersonRecord itemRecordBase, bool isTimePeak)
			{
				if (itemRecordBase == null)
				{
					throw new ArgumentNullException("itemRecordBase");
				}

				CookingPlaceType = itemRecordBase.Product.PlaceType;
				CookingRequiredTime = GetCookingRequiredTime(itemRecordBase.Product, CookingPlaceType, isTimePeak);
				// Products sold from balance count once. Otherwise fractional amounts are rounded
				// up, so 1.2 counts as 2.
				Amount = itemRecordBase.Product.UseBalanceForSell
					? 1
					: (int) Math.Ceiling(itemRecordBase.Amount);
			}

			/// <summary>
			/// Получить время приготовления для данного продукта
			/// </summary>
			private static TimeSpan GetCookingRequiredTime(Product product, CookingPlaceType cookingPlaceType, bool isTimePeak)
			{
				if (product == null)
				{
					throw new ArgumentNullException("product");
				}

				if (cookingPlaceType == null)
				{
					throw new ArgumentNullException("cookingPlaceType");
				}

				long milliseconds;
				// A product's own time is used when set; otherwise the cooking place's default for
				// peak or normal time applies.
				if (isTimePeak)
				{
					milliseconds = product.CookingTimePeak.HasValue
									   ? product.CookingTimePeak.Value
										 : cookingPlaceType.DefaultCookingTimePeakMillis;
				}
				else
				{
					milliseconds = product.CookingTimeNormal.HasValue
									   ? product.CookingTimeNormal.Value
										 : cookingPlaceType.DefaultCookingTimeMillis;
				}

				return TimeSpan.FromMilliseconds(milliseconds);
			}
		}
	}
}
