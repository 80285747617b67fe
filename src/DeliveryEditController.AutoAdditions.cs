/*
 * Rebuilds the automatically added items of a delivery order being edited, meaning auto-addition
 * products and the delivery-cost product. It removes their unprinted copies and adds them back
 * with the right amounts, comments and predefined prices. CreateDeliveryOrderItem and
 * AddDeliveryOrderItem build and insert the new order lines. The blacklist checks ask the user to
 * confirm before continuing when the order's customer data matches a blacklisted customer.
 */
using System;
using System.Linq;
using Brarovo.Common.Interfaces;
using Brarovo.Data;
using Brarovo.Framework.Data;
using Brarovo.Plugin.Delivery.Delivery.DeliveryEditor.OrderRecords;
using Brarovo.UI.Common.Controllers;
using PersonRecord = Brarovo.Plugin.Delivery.Delivery.DeliveryEditor.OrderRecords.PersonRecord;
using System.Collections.Generic;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using log4net;
using Brarovo.Common;
using Brarovo.Common.DeliveryRestrictions;
using Brarovo.Common.Services.DeliveryServices.Restrictions;
using Brarovo.Framework.Common;
using Brarovo.Framework.Common.Search;
using Brarovo.Plugin.Delivery.Properties;
using Brarovo.UI.BrdCustomers;
using Brarovo.UI.Common;
using Brarovo.UI.Common.Helpers;

namespace Brarovo.Plugin.Delivery
{
	/// <summary>
	/// Контроллер правки заказов на доставку.
	/// </summary>
	internal sealed partial class DeliveryEditController : CachedEntityEditController<DeliveryOrder, DeliveryOrderEditRecord>
	{
		#region Дополнительное обновления заказа

		#region Квази-блюда для доставки

		/// <summary>
		/// Обработать статус и сумму блюд-костылей доставки.
		/// </summary>
		/// <param name="record">Редактируемая запись.</param>
		/// <param name="restriction">Ограничение доставки.</param>
		/// <param name="control">Контрол, содержащий редактор заказов.</param>
		/// <returns>True - если изменено какое-либо свойство для блюд.</returns>
		private bool HandleAutoAdditionAndDeliveryCost(DeliveryOrderEditRecord record, IDeliveryRestrictionItem restriction, DeliveryOrderEditControl control)
		{
			Log.InfoFormat("Handle autoaddition and delivery cost for delivery {0} (order Id = {1}). Delivery service product Id: {2}",
				record.DeliveryId, record.OrderId, restriction?.DeliveryServiceProductId);

			// Both Any() calls always run because of the non-short-circuit &. The method bails out
			// only when replication is configured and at least one of the two settings entities is
			// missing.
			if (!(EntityManager.INSTANCE.GetAll<AutoAdditionSettings>().Any()
			      & EntityManager.INSTANCE.GetAll<DeliveryRestrictions>().Any())
			    && CompanySetup.IsReplicationConfigured)
			{
				Log.WarnFormat("AutoAdditionSettings and/or DeliveryRestrictions does/do not exist for replicating RMS.");
				return false;
			}

			var autoAdditionSettings = AutoAdditionSettings.Instance;
			var deliveryRestrictions = DeliveryRestrictions.Instance;

			// Stays null unless the delivery-cost conditions below hold, in which case the
			// calculation gets no delivery service product.
			Guid? deliveryServiceProductId = null;

			IEnumerable<Guid> deliveryCostProductIds = new List<Guid>();
			// A null OrderTypesToAddDeliveryServiceCost means every order type qualifies;
			// otherwise the order type Id must be listed.
			if (deliveryRestrictions.AddDeliveryServiceCost
			    && record.IsCourierDelivery
			    && (deliveryRestrictions.OrderTypesToAddDeliveryServiceCost == null
			        || deliveryRestrictions.OrderTypesToAddDeliveryServiceCost.Contains(record.OrderType.Id)))
			{
				// With UseSameDeliveryServiceProduct the default product is used regardless of the
				// restriction; otherwise a restriction is required, and without one no delivery
				// cost is added.
				if (deliveryRestrictions.UseSameDeliveryServiceProduct)
				{
					deliveryCostProductIds = deliveryRestrictions.DeliveryCostProductIds;
					deliveryServiceProductId = deliveryRestrictions.DefaultDeliveryServiceProductId;
				}
				else if (restriction != null)
				{
					deliveryCostProductIds = deliveryRestrictions.DeliveryCostProductIds;
					deliveryServiceProductId = restriction.DeliveryServiceProductId;
				}
			}

			var autoAdditionItems = AutoAdditionService.CalculateAutoAdditionItems(
				record,
				autoAdditionSettings,
				IsValidAutoAddition,
				deliveryServiceProductId);

			// Any unprinted item with a product from this set counts as automatic and is deleted
			// below, even if it was added by hand.
			var productIdsPotentiallyAutoAdded = autoAdditionSettings.AutoAdditionProductIds.Union(deliveryCostProductIds);

			// Обновляем квази-блюда только для неподтвержденных заказов.
			if (!record.IsNewOrUnconfirmed) return false;

			bool result;
			// Batches list-change notifications for the many deletions and insertions below.
			using (BindingListHelper.GetBulkWrapper(record.ItemRecords))
			{
				var orderSum = record.OrderSum;

				var orderItems = record.ItemRecords.GetAllItemsAndModifiersWithProduct()
					.Where(item =>
						!item.IsPrinted && !item.IsDeleted &&
						item.Product != null &&
						productIdsPotentiallyAutoAdded.Contains(item.Product.Id))
					.ToList();
				// Comments of the removed items are gathered per product and guest so the
				// re-created items keep them.
				var newComments = orderItems
					.GroupBy(
						i => new {i.Product.Id, i.Person},
						i => i.Comment)
					.Select(
						g => new {ProductId = g.Key.Id, g.Key.Person, Comment = g.Join(" ")})
					.ToList();
				// Only items with a predefined price keep it. Amounts are summed per product,
				// guest and price and sorted ascending, so the lookup below takes the cheapest
				// group first.
				var newPrices = orderItems
					.Where(i => i.PricePredefined)
					.GroupBy(
						i => new {i.Product.Id, i.Person, i.Price},
						item => item,
						(key, group) => new {ProductId = key.Id, key.Person, key.Price, Amount = group.Sum(item => item.Amount)})
					.OrderBy(item => item.Price)
					.ToList();
				var productsToAdd = new List<Pair<AutoAdditionElement, decimal?>>();
				foreach (var autoAdditionElement in autoAdditionItems)
				{
					// Single throws if the auto-addition's guest is absent or appears twice among
					// the guests.
					var person = record.ItemRecords.GetAllGuests().Single(p => p.Id == autoAdditionElement.GuestId);
					var printedItemsSum = record.ItemRecords.GetAllItemsAndModifiersWithProduct()
						.Where(i => i.IsPrinted && !i.IsDeleted && i.Product.Id == autoAdditionElement.ProductId && i.Person.Equals(person))
						.Sum(i => i.Amount);
					// Printed items cannot be removed, so only the part above them is added. For
					// example, an amount of 3 with 1 already printed gives a difference of 2.
					var difference = autoAdditionElement.Amount - printedItemsSum;
					if (difference <= 0)
					{
						continue;
					}

					var price = newPrices.FirstOrDefault(item => item.ProductId == autoAdditionElement.ProductId && item.Person.Equals(person));
					if (price != null)
					{
						// Continuing the example with a predefined group of amount 1 at price 50:
						// 1 unit is added at 50, and the remaining 1 unit is added with a null
						// price, meaning the product's normal price.
						var payedAmount = Math.Min(difference, price.Amount);
						productsToAdd.Add(new Pair<AutoAdditionElement, decimal?>(
							new AutoAdditionElement(autoAdditionElement.ProductId, payedAmount, person.Id),
							price.Price));
						// Each predefined price group is used at most once, so a second
						// auto-addition for the same product and guest falls to the next-cheapest
						// group or to a null price.
						newPrices.Remove(price);

						var noPayedAmount = difference - payedAmount;
						if (noPayedAmount > 0)
						{
							productsToAdd.Add(new Pair<AutoAdditionElement, decimal?>(
								new AutoAdditionElement(autoAdditionElement.ProductId, noPayedAmount, person.Id),
								null));
						}
					}
					else
					{
						productsToAdd.Add(new Pair<AutoAdditionElement, decimal?>(
							new AutoAdditionElement(autoAdditionElement.ProductId, difference, person.Id),
							null));
					}
				}

				// Удаляем все автоматические блюда
				foreach (var remove in newComments)
				{
					// This matches every unprinted item of the product for that guest, including
					// deleted ones, but not printed items.
					var autoAdditionOrderItems = record.ItemRecords.OfType<OrderItemRecordBase>()
						.Where(item => !item.IsPrinted && item.Product?.Id == remove.ProductId && remove.Person.Equals(item.Person)).ToList();

					foreach (var item in autoAdditionOrderItems)
					{
						// A component cannot stay without its compound parent, so the parent is
						// deleted too, before the component itself.
						if (item is CompoundItemComponentRecord)
						{
							// Удаляем главный компонуемый продукт
							var parent = record.ItemRecords
								.OfType<CompoundOrderItemRecord>()
								.SingleOrDefault(c=> c.Id == item.ParentId);
							if (parent != null) 
							{
								DeleteItem(record, parent);
							}
						}
						DeleteItem(record, item);
					}
				}

				// И добавляем опять с нужной ценой
				foreach (var productWithPrice in productsToAdd)
				{
					var autoAdditionElement = productWithPrice.First;
					var autoPrice = productWithPrice.Second;
					var product = EntityManager.INSTANCE.Get<Brarovo.Data.Product>(autoAdditionElement.ProductId);
					var person = record.ItemRecords.GetAllGuests().Single(p => p.Id == autoAdditionElement.GuestId);
					// The amounts collected above already leave the printed items out.
					var difference = autoAdditionElement.Amount;
					if (difference <= 0)
					{
						continue;
					}
					// Rebuilds the comment from all collected comments for this product and guest,
					// joined by spaces.
					var comment = newComments
						.Where(sc => sc.ProductId == autoAdditionElement.ProductId && sc.Person.Equals(person))
						.Select(e => e.Comment).Join(" ").TrimEnd();
					// isDeliveryCost is passed as true, so OnProductChanged is not raised for
					// these items.
					var orderItemRecord = CreateDeliveryOrderItem(record, product, difference, comment, person, autoPrice, true);

					if (autoPrice != null)
					{
						// For compound items, CreateDeliveryOrderItem does not apply the fixed
						// price, so it is set here on both components.
						var compoundOrderItemRecord = orderItemRecord as CompoundOrderItemRecord;
						if (compoundOrderItemRecord != null)
						{
							compoundOrderItemRecord.PrimaryComponent.Price = autoPrice.Value;
							compoundOrderItemRecord.PrimaryComponent.PricePredefined = true;
							if (compoundOrderItemRecord.SecondaryComponent != null)
							{
								compoundOrderItemRecord.SecondaryComponent.Price = autoPrice.Value;
								compoundOrderItemRecord.SecondaryComponent.PricePredefined = true;
							}
						}
						else if (orderItemRecord is OrderItemRecord)
						{
							orderItemRecord.Price = autoPrice.Value;
							orderItemRecord.PricePredefined = true;
						}
					}
				}

				// The controller is optional; when present it re-syncs the record after the item
				// changes.
				if (braratroCard5Controller != null)
				{
					braratroCard5Controller.UpdateSync(record, false);
				}
				record.RecalculateSums(true);
				// The result reflects only a change of the order total; replacing items at the
				// same total returns false and shows no message.
				result = record.OrderSum != orderSum;
			}

			if (result)
			{
				// Refreshes the tree visibility for the new items, then tells the user the order
				// sum changed.
				control.TreeListItemsAdjustRecordsVisibility();
				GuiUtil.ShowInfoMessage(
					MainFormInstance.MainForm,
					string.Format(Resources.WarningMessageFormat, Resources.OrderSumWasChanged),
					Resources.DeliveryOrderSum);
			}

			return result;
		}
		#endregion

		#region Методы создания и добавления позиции заказа

		/// <summary>
		/// Создает позицию заказа.
		/// </summary>
		/// <param name="record">Редактируемая запись.</param>
		/// <param name="product">Добавляемый товар.</param>
		/// <param name="amount">Добавляемое кол-во.</param>
		/// <param name="comment">Комментарий.</param>
		/// <param name="fixedPrice">Фиксированная цена.</param>
		/// <param name="isDeliveryCost">Признак стоимости доставки.</param>
		/// <param name="personRecord">Гость, на заказ которого добавляется данный товар.</param>
		/// <param name="size">Размер.</param>
		internal OrderItemParentProductRecord CreateDeliveryOrderItem(DeliveryOrderEditRecord record, Brarovo.Data.Product product, decimal amount, string comment, PersonRecord personRecord, decimal? fixedPrice = null, bool isDeliveryCost = false, ProductSize size = null)
		{
			// A product with a modifier schema becomes a compound item; any other product becomes
			// a plain item with the given size.
			OrderItemParentProductRecord orderItemParentProductRecord = (product.ModifierSchema != null) ?
					(OrderItemParentProductRecord)new CompoundOrderItemRecord(product, amount, comment, personRecord, null) :
					(OrderItemParentProductRecord)new OrderItemRecord(product, amount, comment, personRecord, false, 0, size, false);

			// The item is inserted into the record first, so the price and replacement steps below
			// act on an item already in the list.
			AddDeliveryOrderItem(record, orderItemParentProductRecord, personRecord, isDeliveryCost);

			// если блюдо составное, добавляем модификаторы в автоматический режим
			if (orderItemParentProductRecord is OrderItemRecord)
			{
				// A fixed price is applied only to plain items; compound items return after
				// ReplaceItems without it.
				if (fixedPrice != null)
				{
					orderItemParentProductRecord.Price = fixedPrice.Value;
					orderItemParentProductRecord.PricePredefined = true;
				}
				return orderItemParentProductRecord;
			}

			// Compound items are passed through ReplaceItems with the same item as old and new,
			// taking the split-between-persons mode into account.
			record.ItemRecords.ReplaceItems(orderItemParentProductRecord, orderItemParentProductRecord, record.SplitBetweenPersons);

			return orderItemParentProductRecord;
		}

		internal void AddDeliveryOrderItem(DeliveryOrderEditRecord record, OrderItemRecordBase item, PersonRecord personRecord, bool isDeliveryCost = false)
		{
			// Without splitting between persons, every item hangs directly under the root record.
			if (!record.SplitBetweenPersons)
			{
				item.ParentId = record.ItemRecords.RootRecord.Id;
			}

			// -1 means no insert position was found for the guest, so the item is appended.
			var insertPosition = record.ItemRecords.PositionToInsertOrderItem(personRecord);
			if (insertPosition == -1)
			{
				// The cast throws unless the item is an OrderItemPersonRecord.
				record.ItemRecords.Add((OrderItemPersonRecord)item);
			}
			else
			{
				record.ItemRecords.Insert(insertPosition, (OrderItemPersonRecord)item);
			}

			// Product-change handling runs only for plain items that are not delivery cost.
			if (item is OrderItemRecord && !isDeliveryCost)
			{
				OnProductChanged(record, (OrderItemRecord)item);
			}

			// Predefined prices are refreshed before the item's price is pushed down to its
			// children.
			item.UpdatePredefinedPrice(record);
			UpdateRecordPriceWithChildren(record, item);
		}

		#endregion

		#region Общие методы

		/// <summary>
		/// Проверка на нахождение в черном списке при смене клиента.
		/// </summary>
		/// <param name="editRecord">Запись о заказе на доставку.</param>
		/// <returns>Было ли подтверждение от пользователя на совершение дальнейших действий с заказом.</returns>
		private bool CheckExistSimilarCustomersInBlackList(DeliveryOrderEditRecord editRecord)
		{
			if (editRecord == null)
			{
				// A null record is rejected rather than treated as "no match".
				throw new ArgumentNullException(nameof(editRecord));
			}

			// A customer already marked as blacklisted passes without a prompt.
			if (editRecord.Customer?.BlackListInfo != null
			    && editRecord.Customer.BlackListInfo.InBlackList)
			{
				return true;
			}

			// The customer cache is refreshed before matching against blacklisted customers.
			BrdCommonEntitiesManager.Instance.UpdateCustomers();

			// The && chain short-circuits, so after a user declines one check the later checks and
			// their prompts are skipped.
			var isReplyTrue =
				CheckCustomerInBlackListByPhones(editRecord)
				&& CheckCustomerInBlackListByCardNumber(editRecord)
				&& CheckCustomerInBlackListByAddresses(editRecord);

			return isReplyTrue;
		}

		/// <summary>
		/// Проверка черный список клиента по телефону.
		/// </summary>
		/// <param name="editRecord">Запись о заказе на доставку.</param>
		/// <returns>Было ли подтверждение от пользователя на совершение дальнейших действий с заказом.</returns>
		private bool CheckCustomerInBlackListByPhones(DeliveryOrderEditRecord editRecord)
		{
			// Phones are compared by digits only, so formatting differences do not prevent a
			// match.
			var editPhones = editRecord.CustomerPhones
				.Select(p => SearchUtils.LeaveOnlyDigits(p.PhoneNumber)).ToHashSet();

			// With no customer the source set is empty, so every entered phone counts as newly
			// added.
			var sourceCustomerPhones = editRecord.Customer?.ValidPhones
				.Select(p => SearchUtils.LeaveOnlyDigits(p.PhoneNumber)).ToHashSet()
				?? new HashSet<string>();

			// проверка только если это новый заказ, либо были добавлены телефоны
			if (editRecord.IsNotSavedDeliveryOrder
				|| editPhones.Any(p => !sourceCustomerPhones.Contains(p)))
			{
				var blackListCustomers = GetBlackListCustomers();

				foreach (var blackListCustomer in blackListCustomers)
				{
					foreach (var phone in blackListCustomer.ValidPhones.Select(p => p.PhoneNumber))
					{
						if (editPhones.Contains(SearchUtils.LeaveOnlyDigits(phone)))
						{
							// Stops at the first blacklisted phone found; only a Yes answer lets
							// the caller continue.
							return GuiUtil.ShowWarningMessage(
								MainFormInstance.MainForm,
								string.Format(Resources.CustomerPhoneIsInBlackListContinueConfirmationFormat,
									blackListCustomer.Name.NameWithSurname(blackListCustomer.Surname), blackListCustomer.BlackListInfo.BlackListReason),
								false) == DialogResult.Yes;
						}
					}
				}
			}

			// Reached when no check was needed or no phone matched.
			return true;
		}
		#endregion

		#endregion
	}
}
