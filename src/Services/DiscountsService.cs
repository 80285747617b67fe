/*
 * Works out what an order costs once discounts, payments and roundings are applied, and keeps the
 * order's list of discount items up to date. Card and manual discounts are checked by
 * CanProcessDiscount, then added to an order with replace-by-type semantics.
 * CalculateOrderDiscounts is the core of the file: card discounts are applied first, then
 * sum-based ones, then the rounding discounts. CalculateDiscountsSum and CalculateSumWithDiscount
 * reduce its result to totals. Loyalty-program results are merged into the discount list as one
 * item per mapped discount type, and two nested helpers handle per-entry discount chains and a
 * fixed ordering of discount types.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Quarimex.Pos.Contracts.Data;
using Brarovo.Common.CompanySetup;
using Brarovo.Common.Currency;
using Brarovo.Common.DiscountCards;
using Brarovo.Data;
using Brarovo.Framework.Common;
using Brarovo.Framework.Common.Currency;
using Brarovo.Framework.Data;
using Brarovo.Plugin.Delivery.Delivery;
using Brarovo.Plugin.Delivery.Delivery.DeliveryEditor.OrderRecords;
using Brarovo.Plugin.Delivery.Discounts;
using Brarovo.UI;
using Brarovo.UI.BraratroCard5;
using static Brarovo.Framework.Common.Tuples;

using CompanySetupCorporation = Brarovo.Common.CompanySetup.Corporation;

// ReSharper disable CompareOfFloatsByEqualityOperator

namespace Brarovo.Plugin.Delivery.Services
{
	/// <summary>
	/// Работа со скидками, доставками и в целом со стоимостью заказа.
	/// </summary>
	internal sealed partial class DiscountsService
	{
		/// <summary>
		/// Можно ли применить заданный тип скидки к заказу доставки.
		/// </summary>
		public bool CanProcessDiscount(DiscountCardType discountCardType)
		{
			// Every check below reads a property of the type, so a null is rejected up front
			// rather than failing partway through the condition.
			if (discountCardType == null)
			{
				throw new ArgumentNullException("discountCardType");
			}

			// проверяем, можно ли применить скидку к диалогу доставки
			if (!(!discountCardType.Deleted
				 && discountCardType.Activated
				 && discountCardType.Activated
				 && !discountCardType.ApplyOnlyInPeriod
				 && !discountCardType.IsAutomatic
				 && !discountCardType.IsRoundingSum()
				 && !discountCardType.IsRoundingPricePerInit()
				 && !discountCardType.Id.In(new[]
				 {
					 PredefinedGuids.DISCOUNT_CARD_TYPE_IIKO_NET.Id,
					 PredefinedGuids.DISCOUNT_CARD_TYPE_IIKO_CARD5.Id,
				 })))
			{
				// Deleted or inactive types fail here, and so do period-limited, automatic and
				// rounding types and the two predefined card types; they cannot be picked by hand
				// in the delivery dialog.
				return false;
			}

			// проверяем, что тип скидки или карты можно применить вручную или ввести для него код карты
			return discountCardType.IsManual || (discountCardType.IsCard && discountCardType.CanApplyByCardNumber);
		}

		/// <summary>
		/// Попробовать найти карту дисконта по номеру карты.
		/// </summary>
		public DiscountCard TryFindDiscountCard(string cardNumber)
		{
			// The card comes from the searcher's maximum-discount match, and the result is then
			// filtered by the same rules the dialog uses for discount types.
			var discountCard = DiscountCardSearcher.SearchMaxDiscountCard(cardNumber);
			if (discountCard == null || discountCard.Type == null)
			{
				// A card whose type could not be resolved is treated the same as no card, because
				// CanProcessDiscount would throw on a null type.
				return null;
			}
			if (!CanProcessDiscount(discountCard.Type))
			{
				return null;
			}
			return discountCard;
		}

		/// <summary>
		/// Добавить скидку типа "дисконтная карта" или "сертификат". Если уже присутствует скидка этого типа, то она заменяется.
		/// </summary>
		/// <param name="discountCard">Карта дисконта.</param>
		/// <param name="cardNumber">Номер карты.</param>
		/// <param name="order">Заказ, для которого добавить скидку.</param>
		public void AddCardDiscount(DiscountCard discountCard, string cardNumber, DeliveryOrderEditRecord order)
		{
			// The card and the number the user typed are both kept in the item, and its discount
			// type is taken from the card.
			var discountItem = new CardDiscountItem(discountCard.Type, discountCard, cardNumber);
			AddOrReplaceDiscountItem(discountItem, order);
		}

		/// <summary>
		/// Добавить скидку. Если уже присутствует скидка того же типа, то она заменяется.
		/// </summary>
		/// <param name="newItem">Скидка для добавления.</param>
		/// <param name="order">Редактируемый заказ.</param>
		private void AddOrReplaceDiscountItem(BaseDiscountItem newItem, DeliveryOrderEditRecord order)
		{
			if (newItem == null)
			{
				throw new ArgumentNullException("newItem");
			}
			if (order == null)
			{
				throw new ArgumentNullException("order");
			}

			// Items match when their DiscountType is equal, so an order keeps at most one discount
			// of a given type. Only the first match is removed.
			var existingItem = order.DiscountItems.FirstOrDefault(d => d.DiscountType.Equals(newItem.DiscountType));
			if (existingItem != null)
			{
				order.DiscountItems.Remove(existingItem);
			}
			// The new item goes to the end of the list, so a replaced discount moves to the last
			// position instead of keeping its old place.
			order.DiscountItems.Add(newItem);
		}

		/// <summary>
		/// Рассчитать стоимость заказа c учетом скидки.
		/// </summary>
		/// <param name="items">Позиции заказа.</param>
		/// <param name="discountItems">Скидки.</param>
		/// <param name="paymentItems">Список платежей.</param>
		/// <param name="deliveryTerminal">Терминал доставки.</param>
		/// <param name="canEdit">Можно ли редактировать заказ.</param>
		/// <returns>Стоимость заказа c учетом скидки.</returns>
		public decimal CalculateSumWithDiscount(List<OrderItemRecordBase> items, List<BaseDiscountItem> discountItems,
			List<DeliveryPaymentItemRecord> paymentItems, DeliveryTerminal deliveryTerminal, bool canEdit)
		{
			if (items == null)
			{
				throw new ArgumentNullException("items");
			}
			if (discountItems == null)
			{
				throw new ArgumentNullException("discountItems");
			}

			// Example: item sums 500 and 300 with 80 of discounts give 800 - 80 = 720. Items that
			// have no product still count toward the gross sum here.
			return items.Sum(i => i.Sum) - CalculateDiscountsSum(items, discountItems, paymentItems, deliveryTerminal, canEdit);
		}

		/// <summary>
		/// Рассчитать сумму скидок для позиций заказа.
		/// </summary>
		/// <param name="items">Позиции заказа.</param>
		/// <param name="discountItems">Скидки.</param>
		/// <param name="paymentItems">Платежи.</param>
		/// <param name="deliveryTerminal">Терминал доставки.</param>
		/// <param name="canEdit">Можно ли редактировать заказ.</param>
		/// <returns>Сумма скидок.</returns>
		public decimal CalculateDiscountsSum(List<OrderItemRecordBase> items, List<BaseDiscountItem> discountItems,
			List<DeliveryPaymentItemRecord> paymentItems, DeliveryTerminal deliveryTerminal, bool canEdit)
		{
			if (items == null)
			{
				throw new ArgumentNullException("items");
			}
			if (discountItems == null)
			{
				throw new ArgumentNullException("discountItems");
			}

			// Each applied discount reports its own total, and the totals are added. A card
			// discount that matched nothing adds zero, because it is returned with an empty
			// per-entry map.
			return CalculateOrderDiscounts(items, discountItems, paymentItems, deliveryTerminal, canEdit)
				.Sum(d => d.GetDiscountSum());
		}

		/// <summary>
		/// Рассчитать скидки для позиций заказа.
		/// </summary>
		/// <param name="items">Позиции заказа.</param>
		/// <param name="discountItems">Скидки.</param>
		/// <param name="paymentItems">Платежи.</param>
		/// <param name="deliveryTerminal">Терминал доставки.</param>
		/// <param name="canEdit">Можно ли редактировать заказ.</param>
		/// <param name="withoutRoundDiscount">Признак не рассчитывать округление.</param>
		/// <returns>Примененные скидки.</returns>
		public IEnumerable<AppliedDiscountItem> CalculateOrderDiscounts(List<OrderItemRecordBase> items,
			IList<BaseDiscountItem> discountItems, List<DeliveryPaymentItemRecord> paymentItems,
			DeliveryTerminal deliveryTerminal, bool canEdit, bool withoutRoundDiscount = false)
		{
			if (items == null)
			{
				throw new ArgumentNullException("items");
			}
			if (discountItems == null)
			{
				throw new ArgumentNullException("discountItems");
			}

			// Only card-type discount items go through priority ordering. Rounding and other items
			// in discountItems are reached only through the rounding branch below.
			var appliedDiscountCardTypes = discountItems.OfType<BaseDiscountCardItem>().ToList();

			List<BaseDiscountCardItem> discountItemsWithZeroPriority;
			List<BaseDiscountCardItem> regularDiscountItems;
			// Fixed-sum and flexible-sum card modes are moved into the last-priority group. They
			// are computed as amounts over what earlier discounts leave, so they must run after
			// all regular discounts.
			appliedDiscountCardTypes.Split(
				item => item.DiscountCardType.Mode.In(DiscountCardMode.FIXED_SUM, DiscountCardMode.FLEXIBLE_SUM),
				out discountItemsWithZeroPriority, out regularDiscountItems);

			// Entries without a product are left out of card discount calculation, but the full
			// items list is still used for rounding and for the gross sum.
			var orderEntriesWithProductDefined = items.Where(i => i.Product != null).ToList();
			var appliedDiscounts = new List<AppliedDiscountItem>();
			appliedDiscounts.AddRange(ApplyRegularDiscounts(regularDiscountItems, orderEntriesWithProductDefined));
			// The regular discounts already applied are passed in, so each sum-based discount is
			// computed on the remainder after them.
			appliedDiscounts.AddRange(ApplyLastPriorityDiscounts(discountItemsWithZeroPriority.ToList(), appliedDiscounts,
				orderEntriesWithProductDefined));

			// An order with no entries never gets a rounding discount, and callers can ask to
			// leave rounding out altogether.
			if (items.Count > 0 && !withoutRoundDiscount)
			{
				if (canEdit)
				{
					// In an editable order the rounding discounts are recomputed from scratch and
					// appended to appliedDiscounts.
					RebuildRoundDiscounts(items, appliedDiscounts, paymentItems, deliveryTerminal);
				}
				else
				{
					// In a read-only order the stored rounding amount is reused rather than
					// recomputed. The whole amount is booked against the first entry.
					// SingleOrDefault throws if the list holds two such items.
					var existingRoundSumDiscountItem = discountItems.OfType<RoundSumDiscountItem>().SingleOrDefault();
					if (existingRoundSumDiscountItem != null)
					{
						appliedDiscounts.Add(new AppliedDiscountItem(
							existingRoundSumDiscountItem,
							new Dictionary<Guid, decimal> { { items.First().Id, existingRoundSumDiscountItem.DiscountSum } }));
					}

					var existingRoundPricePerUnitDiscountItem = discountItems.OfType<RoundPricePerUnitDiscountItem>().SingleOrDefault();
					// Unlike the round-sum item, a stored per-unit rounding of zero is skipped.
					if (existingRoundPricePerUnitDiscountItem != null && existingRoundPricePerUnitDiscountItem.DiscountSum != decimal.Zero)
					{
						appliedDiscounts.Add(new AppliedDiscountItem(
							existingRoundPricePerUnitDiscountItem,
							new Dictionary<Guid, decimal> { { items.First().Id, existingRoundPricePerUnitDiscountItem.DiscountSum } }));
					}
				}
			}

			// Any card discount that produced no applied record is still returned, with an empty
			// map. This way every requested card discount appears in the result, which
			// GetAvailableAppliedDiscountItems depends on.
			var discountItemsWithoutAppliedDiscount = appliedDiscountCardTypes
				.Where(d => !appliedDiscounts.Select(a => a.Discount).Contains(d));
			appliedDiscounts.AddRange(discountItemsWithoutAppliedDiscount.Select(d => d.Apply(new Dictionary<Guid, decimal>())));

			return appliedDiscounts;
		}

		public void RebuildRoundDiscounts(List<OrderItemRecordBase> items, List<AppliedDiscountItem> appliedDiscounts, List<DeliveryPaymentItemRecord> paymentItems, DeliveryTerminal deliveryTerminal)
		{
			// A null terminal does not block rounding; only a terminal that lacks the service-fee
			// rounding protocol does.
			if (deliveryTerminal != null && !deliveryTerminal.IsProtocolSupported(DeliveryPluginProtocol.SERVICE_FEE_ROUNDINGS))
			{
				return;
			}

			// Only payments handled externally are counted. Example: an order costing 1000 after
			// discounts with 1000 already paid externally gets no rounding, because the guest is
			// already settled.
			var paymentsSum = paymentItems.Where(pp => pp.IsProcessedExternally).Sum(p => p.Sum);
			var orderSumWithDiscounts = items.Sum(i => i.Sum - ServiceFactory.Instance.DiscountsService.CalculateTotalDiscountForItem(
				appliedDiscounts.ToList(), i));

			if (paymentsSum >= orderSumWithDiscounts)
			{
				return;
			}

			// Payment-as-discount items act only as context for the rounding calculations. They
			// are never added to appliedDiscounts, so they do not show up in the caller's result.
			var discountPaymentAppliedDiscounts = CreatePaymentDiscountItemIfRequired(items, appliedDiscounts, paymentItems);
			var newAppliedDiscounts = appliedDiscounts;
			if (discountPaymentAppliedDiscounts != null && !discountPaymentAppliedDiscounts.IsEmpty())
			{
				newAppliedDiscounts = appliedDiscounts.Concat(discountPaymentAppliedDiscounts).ToList();
			}

			// Per-unit rounding is computed first and added to appliedDiscounts. The round-sum
			// step below then sees it through the rebuilt list.
			var roundPricePerUnitAppliedDiscount = CreateRoundPricePerUnitDiscountItemIfRequired(items, newAppliedDiscounts);
			if (roundPricePerUnitAppliedDiscount != null)
			{
				appliedDiscounts.Add(roundPricePerUnitAppliedDiscount);
			}

			if (discountPaymentAppliedDiscounts != null && !discountPaymentAppliedDiscounts.IsEmpty())
			{
				// The list is rebuilt here because newAppliedDiscounts was made before the
				// per-unit rounding was added.
				newAppliedDiscounts = appliedDiscounts.Concat(discountPaymentAppliedDiscounts).ToList();
			}

			var roundSumAppliedDiscount = CreateRoundSumDiscountItemIfRequired(items, newAppliedDiscounts);
			if (roundSumAppliedDiscount != null)
			{
				appliedDiscounts.Add(roundSumAppliedDiscount);
			}
		}

		private List<AppliedDiscountItem> CreatePaymentDiscountItemIfRequired(List<OrderItemRecordBase> items, List<AppliedDiscountItem> appliedDiscounts, List<DeliveryPaymentItemRecord> paymentItems)
		{
			if (items == null)
			{
				throw new ArgumentNullException("items");
			}

			if (appliedDiscounts == null)
			{
				throw new ArgumentNullException("appliedDiscounts");
			}

			// A payment counts only when its type is non-cash, is set to be processed as a
			// discount, and its sum is positive. Zero and refund amounts are ignored.
			var processedAsDiscountPayments = paymentItems.Where(p => p.PaymentType is NonCashPaymentType
				&& p.Sum > 0 && ((NonCashPaymentType)p.PaymentType).ProccessAsDiscount).ToList();

			var appliedDiscountItems = new List<AppliedDiscountItem>();
			foreach (var processedAsDiscountPayment in processedAsDiscountPayments)
			{
				var paymentDiscountItem = new PaymentDiscountItem(((NonCashPaymentType)processedAsDiscountPayment.PaymentType).ReplaceDiscount, processedAsDiscountPayment.PaymentType, processedAsDiscountPayment.Sum);
				// The payment amount is spread over entries on top of the discounts already
				// applied. A payment that spreads onto no entry produces no item.
				var orderEntriesByDiscount = paymentDiscountItem.CalculateBySum(items, appliedDiscounts);
				if (!orderEntriesByDiscount.IsEmpty())
				{
					appliedDiscountItems.Add(paymentDiscountItem
						.Apply(orderEntriesByDiscount.ToDictionary(d => d.First, d => d.Second)));
				}
			}
			return appliedDiscountItems;
		}

		private AppliedDiscountItem CreateRoundSumDiscountItemIfRequired(List<OrderItemRecordBase> items, List<AppliedDiscountItem> appliedDiscounts)
		{
			if (items == null)
			{
				throw new ArgumentNullException("items");
			}

			if (appliedDiscounts == null)
			{
				throw new ArgumentNullException("appliedDiscounts");
			}

			// A null fee means rounding is turned off or not configured, so no round-sum discount
			// is created.
			var serviceFee = TryGetRoundSumServiceFee();
			if (serviceFee == null)
			{
				return null;
			}

			// The sum left after all applied discounts is passed through Integral and then through
			// currency-specific money rounding, and the result becomes the discount amount.
			var discount = items.Sum(i => i.Sum - ServiceFactory.Instance.DiscountsService.CalculateTotalDiscountForItem(
				appliedDiscounts.ToList(), i)).Integral().CurrencySpecificMoneyRound(false);
			// причина, по которой округление может превратится в отрицательную величину -- неправильный округленный в большую сторону платеж кэшем или картой
			if (discount <= decimal.Zero)
			{
				return null;
			}

			// The fee must map to exactly one discount type; Single throws on zero or several.
			var roundSumDiscountItem = new RoundSumDiscountItem((ServiceFeeDiscountType)serviceFee.ServiceByDiscountType.Single().Key) { DiscountSum = discount };
			var orderEntriesByDiscount = roundSumDiscountItem.CalculateBySum(items, appliedDiscounts);
			if (orderEntriesByDiscount.IsEmpty())
			{
				return null;
			}
			// The map holds each entry's share of the rounding amount, as returned by
			// CalculateBySum.
			return roundSumDiscountItem.Apply(orderEntriesByDiscount.ToDictionary(d => d.First, d => d.Second));
		}

		private AppliedDiscountItem CreateRoundPricePerUnitDiscountItemIfRequired(List<OrderItemRecordBase> items, List<AppliedDiscountItem> appliedDiscounts)
		{
			if (items == null)
			{
				throw new ArgumentNullException("items");
			}

			if (appliedDiscounts == null)
			{
				throw new ArgumentNullException("appliedDiscounts");
			}

			var serviceFee = TryGetRoundingPricePerUnitServiceFee();
			if (serviceFee == null)
			{
				return null;
			}

			// No amount is set here: the per-unit item works out its own amounts from the entries
			// and the discounts already applied.
			var roundPricePerUnitDiscountItem = new RoundPricePerUnitDiscountItem((ServiceFeeDiscountType)serviceFee.ServiceByDiscountType.Single().Key);
			var orderEntriesByDiscount = roundPricePerUnitDiscountItem.CalculateBySum(items, appliedDiscounts);
			if (orderEntriesByDiscount.IsEmpty())
			{
				return null;
			}

			return roundPricePerUnitDiscountItem.Apply(orderEntriesByDiscount.ToDictionary(d => d.First, d => d.Second));
		}

		private ServiceFee TryGetRoundSumServiceFee()
		{
			// Rounding is used only when the corporation setting is on and the current currency's
			// minimum denomination is zero. More than one non-deleted fee with this strategy makes
			// SingleOrDefault throw.
			if (CompanySetupCorporation.RoundCostForGuests && CurrencyHelper.CurrentCurrencyMinimumDenomination == 0)
			{
				return EntityManager.INSTANCE.GetAllNotDeleted<ServiceFee>().SingleOrDefault(s => s.Strategy == ServiceFeeStrategy.ROUNDING_DOWN);
			}
			return null;
		}

		private ServiceFee TryGetRoundingPricePerUnitServiceFee()
		{
			// Same gate as the round-sum fee, but with the per-unit setting and strategy.
			if (CompanySetupCorporation.RoundPricePerUnitForGuests && CurrencyHelper.CurrentCurrencyMinimumDenomination == 0)
			{
				return EntityManager.INSTANCE.GetAllNotDeleted<ServiceFee>().SingleOrDefault(s => s.Strategy == ServiceFeeStrategy.ROUNDING_PRICE_PER_UNIT);
			}
			return null;
		}

		public IEnumerable<AppliedDiscountItem> CalculateOrderDiscounts(DeliveryOrderEditRecord order, IEnumerable<BaseDiscountItem> discountItems, bool withoutRoundDiscount = false)
		{
			// The order's items are flattened into entries and modifiers that have products, with
			// deleted ones dropped, so nested modifiers get discounts of their own.
			return CalculateOrderDiscounts(order.ItemRecords.GetAllItemsAndModifiersWithProduct().Where(i => !i.IsDeleted).ToList(), discountItems.ToList(), order.PaymentItemRecords.ToList(), order.DeliveryTerminal, order.CanEdit, withoutRoundDiscount);
		}

		private static IEnumerable<AppliedDiscountItem> ApplyLastPriorityDiscounts(IEnumerable<BaseDiscountCardItem> discountItems, IEnumerable<AppliedDiscountItem> appliedDiscounts, IEnumerable<OrderItemRecordBase> orderItems)
		{
			// Sum-based discounts are handled in DiscountTypesComparer order. A discount whose
			// calculation touches no entry is dropped here and only comes back later as an empty
			// record.
			return discountItems.OrderBy(i => i.DiscountCardType, DiscountTypesComparer.Instance)
				.Select(d => new { discount = d, res = d.CalculateBySum(orderItems, appliedDiscounts) })
				.Where(d => d.res.Count > 0)
				.Select(d => d.discount.Apply(d.res.ToDictionary(p => p.First, p => p.Second)));
		}

		/// <summary>
		/// Рассчитать общую скидку для позиции заказа.
		/// </summary>
		public decimal CalculateTotalDiscountForItem(IEnumerable<AppliedDiscountItem> appliedDiscounts, OrderItemRecordBase deliveryOrderItem)
		{
			if (appliedDiscounts == null)
			{
				throw new ArgumentNullException("appliedDiscounts");
			}

			if (deliveryOrderItem == null)
			{
				throw new ArgumentNullException("deliveryOrderItem");
			}

			decimal totalDiscount = 0;
			foreach (var appliedDiscountItem in appliedDiscounts)
			{
				decimal discountForItem;
				// Only non-zero shares are stored, so a discount that skipped this entry adds
				// nothing. Example: shares of 30 and 15 give 45; none gives 0.
				if (appliedDiscountItem.NonZeroDiscountSumsByOrderEntry.TryGetValue(deliveryOrderItem.Id, out discountForItem))
				{
					totalDiscount += discountForItem;
				}
			}

			return totalDiscount;
		}

		/// <summary>
		/// Получить все возможные варианты скидок для заказа.
		/// </summary>
		public IEnumerable<AppliedDiscountItem> GetAvailableAppliedDiscountItems(DeliveryOrderEditRecord order)
		{
			if (order == null)
			{
				throw new ArgumentNullException("order");
			}

			// Each processable type is tried on its own against the order, with rounding included.
			// This gives the user a preview of what that discount alone would apply.
			return EntityManager.INSTANCE.GetAllNotDeleted<DiscountCardType>(ServiceFactory.Instance.DiscountsService.CanProcessDiscount)
				.Select(availableDiscount => new { discountCardType = availableDiscount, discountItem = new SimpleDiscountItem(availableDiscount) })
				.Select(a => new { a.discountCardType, appliedDiscounts = CalculateOrderDiscounts(order, a.discountItem.AsSequence().OfType<BaseDiscountCardItem>().ToList(), false) })
				.Select(a => a.appliedDiscounts.Single(d => d.Discount is BaseDiscountCardItem));
		}

		public void CreateOrUpdateIikoCardDiscounts(IList<BaseDiscountItem> discounts, LoyaltyResult loyaltyResult)
		{
			if (loyaltyResult == null)
			{
				throw new ArgumentNullException("loyaltyResult");
			}

			// Exactly one non-deleted type must be flagged as the default, or Single throws.
			// Programs with no mapped campaign fall back to this type.
			var defaultDiscountType = EntityManager.INSTANCE.GetAllNotDeleted<DiscountCardType>().Single(p => p.IsDefaultIikoCard51);

			var iikoCard51Settings = BraratroCard51SettingsRepository.Instance.Singleton;
			// Each program result is mapped to its discount type by marketing campaign id.
			// Programs that share a type are then grouped so that they become one discount item.
			var typeByProgramResultGroups = loyaltyResult.ProgramResults.ToDictionary(program => program, program =>
			{
				if (iikoCard51Settings.DiscountsMapping.All(p => p.Key.Id != program.MarketingCampaignId))
				{
					return defaultDiscountType;
				}
				return iikoCard51Settings.DiscountsMapping.Single(p => p.Key.Id == program.MarketingCampaignId).Value;
			}).GroupBy(pair => pair.Value, pair => pair.Key).ToList();

			typeByProgramResultGroups.ForEach(group =>
			{
				// All operations from programs that share a type are merged, so each type's
				// per-entry sums add up across programs.
				CreateOrUpdateIikoCardDiscount(discounts, group.Key, group.SelectMany(g => g.Operations).ToList());
			});

			// A type is kept only if some program in its group has operations. Example: if the
			// group for type A has no operations, any loyalty-flagged discount of type A is
			// removed.
			var notEmptyDiscountsFromPrograms = typeByProgramResultGroups.Where(d => d.Any(p => p.Operations.Any())).Select(d => d.Key).ToArray();
			// Loyalty-flagged discounts whose types received nothing in this result are removed,
			// including types that are absent from the result entirely.
			discounts.Where(d => d.DiscountCardType != null && d.DiscountCardType.IsIikoCard51Discount)
					 .Where(e => e.DiscountCardType != null && e.DiscountCardType.NotIn(notEmptyDiscountsFromPrograms))
					 .ToList()
					 .ForEach(d => discounts.Remove(d));
		}

		private void CreateOrUpdateIikoCardDiscount(IList<BaseDiscountItem> discounts, DiscountCardType iikoCardDiscountType, IList<LoyaltyOperation> discountOperations)
		{
			var iikoCardDiscount = discounts.SingleOrDefault(d => d.DiscountCardType != null &&
				Equals(d.DiscountType, iikoCardDiscountType)) as IikoCard5DiscountItem;
			// Operations without an order item id are ignored. Each entry's discount is the
			// rounded total of its operations; for example, 12.3 and 7.7 on one entry give the
			// rounding of 20.
			var orderEntriesDiscountSum = discountOperations
					.Where(o => o.OrderItemId.HasValue)
					.GroupBy(o => o.OrderItemId.Value)
					.ToDictionary(g => g.Key, g => g.Sum(i => i.DiscountSum).CurrencySpecificMoneyRound(false));

			// An empty result removes a discount that already exists for this type, so no zero-sum
			// loyalty item is left behind.
			if (orderEntriesDiscountSum.IsEmpty())
			{
				if (iikoCardDiscount != null)
				{
					discounts.Remove(iikoCardDiscount);
				}
				return;
			}
			if (iikoCardDiscount != null)
			{
				// An existing item is updated in place, so it keeps its position in the list.
				iikoCardDiscount.UpdateDiscountItem(orderEntriesDiscountSum);
				return;
			}
			discounts.Add(new IikoCard5DiscountItem(iikoCardDiscountType, orderEntriesDiscountSum));
		}

		/// <summary>
		/// Applies a chain of discounts to one entry one after another, each limited by what the
		/// ones before it left, and keeps every discount's share.
		/// </summary>
		private sealed class DiscountsSequence : IComparable<DiscountsSequence>
		{
			public DiscountsSequence(IEnumerable<BaseDiscountItem> discountItems)
			{
				this.discountItems = discountItems.Select(discountItem => new DiscountSequenceItem(discountItem)).ToList();
			}

			public decimal DiscountSum { get; private set; }

			public bool IsEmpty
			{
				// True when every discount in the chain came to zero, and also when the chain is
				// empty.
				get { return discountItems.All(discountItem => discountItem.DiscountSum == 0); }
			}

			public void Calculate(OrderItemRecordBase orderEntry)
			{
				var entryCost = orderEntry.Sum;
				// The running remainder starts at the entry cost and is passed to each discount as
				// its limit. Example: cost 1000, with returns of 100 and then 90, leaves 810, so
				// DiscountSum is 190.
				DiscountSum = entryCost - discountItems.Aggregate(entryCost, (discountSumLeft, discount) => discountSumLeft - discount.Calculate(orderEntry, entryCost, discountSumLeft));
			}

			public IEnumerable<Pair<BaseDiscountItem, Pair<Guid, decimal>>> GetDiscountSums(OrderItemRecordBase orderEntry)
			{
				// Zero shares are dropped, which matches how applied discounts store only non-zero
				// sums.
				return discountItems
					.Where(discount => discount.DiscountSum != 0)
					.Select(discount => Pair(discount.Item, Pair(orderEntry.Id, discount.DiscountSum)));
			}

			public int CompareTo(DiscountsSequence other)
			{
				// Chains are compared element by element by discount type, and the first
				// difference decides. Zip stops at the shorter chain, so a chain that is a prefix
				// of another compares as equal.
				return discountItems.Zip(other.discountItems, (x, y) => DiscountTypesComparer.Instance.Compare(x.Item.DiscountType, y.Item.DiscountType))
					.FirstOrDefault(x => x != 0);
			}

			private sealed class DiscountSequenceItem
			{
				public BaseDiscountItem Item { get; private set; }

				public decimal DiscountSum { get; private set; }

				public DiscountSequenceItem(BaseDiscountItem item)
				{
					Item = item;
				}

				public decimal Calculate(OrderItemRecordBase orderEntry, decimal entryCost, decimal discountSumLimit)
				{
					// The result is stored as well as returned, so GetDiscountSums can read the
					// share later.
					return DiscountSum = Item.Calculate(orderEntry, entryCost, discountSumLimit);
				}
			}

			/// <summary>
			/// Holds the chain in its application order; that order sets each discount's limit.
			/// </summary>
			private readonly ICollection<DiscountSequenceItem> discountItems;
		}

		private sealed class DiscountTypesComparer : IComparer<DiscountType>
		{
			/// <summary>
			/// The comparer keeps no state, so one shared instance serves every sort.
			/// </summary>
			public static readonly IComparer<DiscountType> Instance = new DiscountTypesComparer();

			public int Compare(DiscountType x, DiscountType y)
			{
				if (x == null)
				{
					throw new ArgumentNullException("x");
				}
				if (y == null)
				{
					throw new ArgumentNullException("y");
				}
				if (x.Equals(y))
				{
					return 0;
				}

				// Loyalty-flagged discount types sort after all others, which makes them apply
				// last. When both types are flagged, this check returns 1 for x.
				if (x is DiscountCardType && ((DiscountCardType)x).IsIikoCard51Discount)
				{
					return 1;
				}

				if (y is DiscountCardType && ((DiscountCardType)y).IsIikoCard51Discount)
				{
					return -1;
				}

				return CompareCardDiscountTypes(x, y);
			}

			private static int CompareCardDiscountTypes(DiscountType x, DiscountType y)
			{
				var xPriority = (x as DiscountCardType)?.ApplicationPriority;
				var yPriority = (y as DiscountCardType)?.ApplicationPriority;
				if (xPriority != yPriority)
				{
					// Nullable.Compare puts a null priority before any value, so a type that is
					// not a card type sorts ahead of card types. Otherwise lower priorities come
					// first.
					return Nullable.Compare(xPriority, yPriority);
				}

				return CompareDiscountTypesByName(x, y);
			}

			private static int CompareDiscountTypesByName(DiscountType x, DiscountType y)
			{
				var nameComparisonResult = String.Compare(x.NameLocal, y.NameLocal, StringComparison.CurrentCulture);
				// Names are compared in the current culture, so the order can depend on locale.
				// The id breaks ties, so two distinct types never compare equal.
				return nameComparisonResult != 0 ? nameComparisonResult : x.Id.CompareTo(y.Id);
			}
		}
	}
}
