/*
 * Runs the delivery order editor's pre-save checks and item editing. The blacklist checks compare
 * the entered card number and delivery address against customers flagged in the common customer
 * cache. Each check returns false only when the operator answers a warning with anything but Yes.
 * The stop-list step, the confirmation status update and the save-result handler all work on the
 * same edit record, and the save-result handler clears the per-product totals that the stop-list
 * step sets. Item methods open the modifier and deletion dialogs, replace or copy item records and
 * adjust amounts. Unprinted items are removed outright, while printed ones are marked deleted with
 * a chosen method after a permission check.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

using log4net;


using Brarovo.Common;
using Brarovo.Common.DeliveryRestrictions;
using Brarovo.Common.Extensions;
using Brarovo.Data;
using Brarovo.Framework.Common;
using Brarovo.Framework.Data;
using Brarovo.Framework.UI.Common;
using Brarovo.UI.BrdCustomers;
using Brarovo.UI.Common;
using Brarovo.UI.Common.Controllers;
using Brarovo.UI.Common.Helpers;
using Brarovo.UI.Common.Repository;

using Resources = Brarovo.GuiCommon.Properties.Resources;
using Brarovo.Plugin.Delivery.Delivery.DeliveryEditor.OrderRecords;
using Brarovo.Plugin.Delivery.Delivery.DeliveryEditor.Modifiers;
using Brarovo.Plugin.Delivery.Delivery;
using Brarovo.Plugin.Delivery.DeliveryEditor.PrintedOrderItemDeletion;


namespace Brarovo.Plugin.Delivery
{
	#region Intarnal classes

	/// <summary>
	/// Контроллер редактирования открытого заказа на доставку
	/// </summary>
	internal sealed partial class DeliveryEditController : CachedEntityEditController<DeliveryOrder, DeliveryOrderEditRecord>
	{
		/// <summary>
		/// Returns true when editing may proceed. Only the first blacklisted customer whose trimmed
		/// card number equals the trimmed entered number triggers a Yes/No warning, and that answer
		/// becomes the result.
		/// </summary>
		private bool CheckCustomerInBlackListByCardNumber(DeliveryOrderEditRecord editRecord)
		{
			// An empty or whitespace card number has nothing to match against, so the check
			// passes.
			if (editRecord.CustomerCardNumber.IsNullOrWhiteSpace())
			{
				return true;
			}

			// On a saved order whose trimmed card equals the attached customer's card (" 123 "
			// against "123"), no prompt is shown again. A null customer makes Equals false, so the
			// check runs.
			if (editRecord.IsNotSavedDeliveryOrder || !editRecord.CustomerCardNumber.Trim().Equals(editRecord.Customer?.CardNumber))
			{
				// Customers with blank card numbers are filtered out, so they can never match.
				foreach (var customerInBlackList in GetBlackListCustomers().Where(c => !c.CardNumber.IsNullOrWhiteSpace()))
				{
					if (editRecord.CustomerCardNumber.Trim().Equals(customerInBlackList.CardNumber.Trim()))
					{
						// BlackListInfo is read without a null check, which holds because
						// GetBlackListCustomers keeps only customers with non-null info.
						return GuiUtil.ShowWarningMessage(MainFormInstance.MainForm, string.Format(Properties.Resources.CustomerCardNumberIsInBlackListContinueConfirmationFormat, customerInBlackList.Name.NameWithSurname(customerInBlackList.Surname), customerInBlackList.BlackListInfo.BlackListReason), false) == DialogResult.Yes;
					}
				}
			}

			return true;
		}

		/// <summary>
		/// Runs only when both street and house are set; otherwise it returns true. The first
		/// blacklisted customer whose address matches triggers the warning, and the operator's
		/// answer is the result.
		/// </summary>
		private bool CheckCustomerInBlackListByAddresses(DeliveryOrderEditRecord editRecord)
		{
			if (editRecord.DeliveryStreet != null && editRecord.DeliveryHouse != null)
			{
				var deliveryAddress = editRecord.GetAddress();
				var convertedDeliveryAddress = new BlackListAddress(deliveryAddress);
				foreach (var customer in GetBlackListCustomers())
				{
					// With the new address format and city enabled and a non-empty Line1, matching
					// is by text. In every other case it falls through to the equality comparison
					// below.
					if (!deliveryAddress.Line1.IsNullOrEmpty() 
						&& CompanySetup.Corporation.UseAddressNewFormat() 
						&& CompanySetup.Corporation.UseAddressCity())
					{
						// An address string must contain both Line1 and the computed black-list
						// second line. If none does, continue skips this customer entirely, so the
						// equality comparison is never tried for it in this mode.
						if (!customer.ValidAddresses.Select(x => x.ToString()).Any(x => 
							x.Contains(deliveryAddress.Line1) 
							&& x.Contains(deliveryAddress.CalculateLine2ForBlackList())))
						{
							continue;
						}

						return ShowWarningMessage(customer); 
					}

					// Each valid address is wrapped in BlackListAddress in the same way as the
					// delivery address, so both sides are compared in one form.
					if (customer.ValidAddresses.Select(address => new BlackListAddress(address)).Contains(convertedDeliveryAddress))
					{
						return ShowWarningMessage(customer);
					}
				}
			}
			return true;
		}

		/// <summary>
		/// Used by the address check. It uses the address-specific message and tolerates a null
		/// BlackListInfo when building the reason text.
		/// </summary>
		private static bool ShowWarningMessage(Customer customerInBlackList)
		{
			return GuiUtil.ShowWarningMessage(MainFormInstance.MainForm, string.Format(Resources.CustomerAddressIsInBlackListContinueConfirmationFormat, customerInBlackList.Name.NameWithSurname(customerInBlackList.Surname), customerInBlackList.BlackListInfo?.BlackListReason), false) == DialogResult.Yes;
		}
		
		/// <summary>
		/// The Where filter is lazy and is applied when the caller enumerates the result.
		/// </summary>
		private static IEnumerable<Customer> GetBlackListCustomers()
		{
			return BrdCommonEntitiesManager.Instance.GetAllCustomers().Where(c => c.BlackListInfo != null && c.BlackListInfo.InBlackList);
		}

		/// <summary>
		/// Marks over-limit products so the stop-list balance can be reported. For example, two
		/// unprinted records of one product with totals 2 and 3 against a balance of 4 sum to 5,
		/// which is more than 4, so the first unprinted record gets SumAmountOfSameProduct = 5.
		/// </summary>
		private void CalculateTotalStopListBalances(DeliveryOrderEditRecord editRecord)
		{
			// Stop-list items are looked up per terminal, so without a terminal there is nothing
			// to compare.
			if (editRecord.DeliveryTerminal == null)
			{
				return;
			}

			// Считаем кол-во для одинаковых блюд
			var productsTotalAmount = new Dictionary<Product, decimal>();
			// Items and modifiers that share a Product add into one key, so the same dish ordered
			// both as an item and as a modifier counts together.
			foreach (var itemRecord in editRecord.ItemRecords.GetAllItemsAndModifiersWithProduct())
			{
				if (!productsTotalAmount.ContainsKey(itemRecord.Product))
				{
					productsTotalAmount[itemRecord.Product] = itemRecord.TotalAmount;
					continue;
				}

				productsTotalAmount[itemRecord.Product] += itemRecord.TotalAmount;
			}

			//Находим записи позиций заказа у которых кол-во при стоп листа больше чем на остап списке стоп листа.
			//Ставим её флаг Одинаковая с количество одинаковых позиций.
			foreach (var balance in productsTotalAmount)
			{
				DeliveryStopListItem stopListItem = stopListRepository.GetStopListItem(balance.Key, editRecord.DeliveryTerminal);
				if (stopListItem != null
				    && balance.Value > stopListItem.Balance)
				{
					// Only one record per product is flagged, and printed records are skipped. If
					// every record of that product is printed, nothing is flagged.
					var itemRecord = editRecord.ItemRecords.GetAllItemsAndModifiersWithProduct()
						.FirstOrDefault(r => !r.IsPrinted && Equals(r.Product, stopListItem.Product));
					if (itemRecord != null)
					{
						itemRecord.SumAmountOfSameProduct = balance.Value;
					}
				}
			}
		}

		/// <summary>
		/// Обновляет статус заказа на подтверждение в соответствиии с настройками подтверждения заказа.
		/// </summary>
		/// <param name="editRecord"></param>
		/// <param name="control"></param>
		/// <returns>Сообщение, что заказ сохранен как неподтвержденный</returns>
		private string UpdateConfirmation(DeliveryOrderEditRecord editRecord, DeliveryOrderEditControl control)
		{
			// Checks run in this order: confirmation disabled, printed items present, new order
			// with a zero interval, too early, otherwise confirm. With a 60-minute interval and
			// delivery at 15:00, saving at 13:30 leaves 90 min > 60, so the order becomes
			// unconfirmed with a message; saving at 14:10 leaves 50 min, so the else branch runs.
			var now = editRecord.DateTimeProvider.Now;
			var settings = DeliveryConfirmationSettings.Instance;

			//настройки подтверждения отключены. если статус был не подтвержденный, то просто переводим его в подтвержденный с временем создания.
			if (settings == null || !settings.IsConfirmationEnabled)
			{
				// With confirmation disabled, an unconfirmed order is confirmed with its creation
				// time, and no message is returned.
				if (editRecord.DeliveryStatus == DeliveryStatus.UNCONFIRMED)
				{
					editRecord.SetConfirmed(editRecord.CreatedTime);
				}
				return null;
			}
			
			// Once printed, not-deleted items exist, the confirmation status is left unchanged.
			if (editRecord.ItemRecords.HasPrintedNotDeletedItems)
			{
				return null;
			}

			//новый заказ, интервал подтверждения = 0. ставим как неподтвержденный независимо от даты
			if (editRecord.IsNotSavedDeliveryOrder && settings.ConfirmAllowedIntervalInMinutes == 0)
			{
				if (editRecord.DeliveryStatus != DeliveryStatus.UNCONFIRMED)
				{
					DeliveryUnconfirm(editRecord);
				}
				return null;
			}

			// A saved order with a zero interval reaches the else branch. Since that branch acts
			// only on unsaved orders, and unsaved ones with zero already returned, nothing
			// changes.
			var interval = TimeSpan.FromMinutes(settings.ConfirmAllowedIntervalInMinutes);
			//слишком рано для подтвержения
			if (settings.ConfirmAllowedIntervalInMinutes != 0 && editRecord.DeliveryDateTime - now > interval)
			{
				// The message is returned only when the status actually changes here; an order
				// that is already unconfirmed yields null.
				if (editRecord.DeliveryStatus != DeliveryStatus.UNCONFIRMED)
				{
					DeliveryUnconfirm(editRecord);
					return string.Format(Properties.Resources.DeliveryOrderIsSavedAsUnconfirmedDueToEarlyTimeFormat,
						interval.TimeSpanFormat(true));
				}
			}
			else
			{
				//новый заказ нужно сразу подтвердить
				if (editRecord.IsNotSavedDeliveryOrder && editRecord.DeliveryStatus != DeliveryStatus.NEW)
				{
					DeliveryConfirm(editRecord, control, false);
				}
			}

			return null;
		}

		/// <summary>
		/// Выполняет определенные PostSave действия
		/// </summary>
		/// <param name="record"></param>
		/// <param name="result"></param>
		/// <param name="control"></param>
		private void ProcessDeliveryOrdersSaveResult(DeliveryOrderEditRecord @record, SaveDataResult result, DeliveryOrderEditControl control)
		{
			// Every item and modifier loses its stop-list total whatever the result, so flags from
			// the last calculation do not linger. Failures other than a conflict leave the view
			// untouched.
			foreach (OrderItemRecordBase item in record.ItemRecords.GetAllItemsAndModifiers())
			{
				item.SumAmountOfSameProduct = null;
			}

			// Сброс математики, скрытие вкладки, обновление закладки доставки
			if (result.Succeed)
			{
				// On success the changes are cancelled before the tab closes, and the grid is
				// refreshed with the delivery tab selected.
				record.CancelChanging();
				CloseDeliveryTab(record);
				UpdateDeliveriesGrid(record.DeliveryId, true);
			}
			else if (result.HasConflict)
			{
				// Если результат метода не успешен из-за коллизии, то обновляем данные на экране,
				// чтобы оператор видел последние изменения

				GuiUtil.ShowErrorMessage(MainFormInstance.MainForm, result.ConflictMessage);

				// Reloading gives the stored version that caused the conflict. That version is
				// marked conflicted and rebuilt into a new edit record.
				var deliveryOrder = deliveryOrderRepository.Load(record.DeliveryId);
				deliveryOrderRepository.MarkDeliveryOrderAsConflicted(deliveryOrder);
				var deliveryOrderBuilder = new DeliveryOrderBuilder(deliveryOrderRepository, deliveryExchangeStateRepository, deliveryTerminalRepository, deliveryStreetAddressRepository);
				var editRecordCopy = deliveryOrderBuilder.CreateDeliveryOrderEditRecord(deliveryOrder);
				// The control is reinitialised with the rebuilt record in place of the one being
				// edited.
				control.InitializeView(editRecordCopy, null);
			}
		}

		/// <summary>
		/// Nothing happens when no control with the delivery tab id is found. A control of another
		/// type makes the cast throw.
		/// </summary>
		private static void UpdateDeliveriesGrid(Guid deliveryId, bool selectTab)
		{
			var deliveryGrid = (DeliveryOrderGridControl)TabManager.INSTANCE.GetControlById("deliveryTabPage");
			if (deliveryGrid != null)
			{
				// Запрос на обновление и попытка выделить нужную строку после обновления
				deliveryGrid.UpdateData(false);
				// The focus attempt follows the refresh request, so the row is looked up in the
				// updated grid.
				deliveryGrid.TryFocus(deliveryId);

				if (selectTab)
				{
					TabManager.INSTANCE.SelectPageById("deliveryTabPage");
				}
			}
		}

		/// <summary>
		/// Returns true when the item stays in the order. The dialog appears when requested or when
		/// required group modifiers are unfilled; otherwise the model's result is applied silently.
		/// </summary>
		public bool SetItemModifers(DeliveryOrderEditRecord editRecord, OrderItemParentProductRecord itemRecord, bool mustShowDialog)
		{
			if (editRecord == null)
				throw new ArgumentNullException(nameof(editRecord));
			if (itemRecord == null)
				throw new ArgumentNullException(nameof(itemRecord));

			//контроллер на модификаторы
			var modifiersController = new DeliveryOrderModifiersController();

			var modifersData = modifiersController.CreateDeliveryOrderModifersData(editRecord, itemRecord, null, null);
			if (mustShowDialog || modifersData.HasRequiredUnfilledGroupModifiers)
			{
				using (var modifiersDialog = new DeliveryOrderModifersForm(modifersData, modifiersController))
				{
					if (modifiersDialog.ShowDialog(MainFormInstance.MainForm) == DialogResult.OK)
					{
						if (modifersData.IsChanged)
						{
							// itemRecord is reassigned because the replacement is a new instance,
							// and the following checks must see it rather than the old one.
							itemRecord = SetResultFromModifiersEditModel(editRecord, itemRecord, modifersData); // Установка модификаторов
						}

						if (DeleteItemIfNoModifersChosen(editRecord, itemRecord, modifersData))
							return false;

						if (!editRecord.SplitBetweenPersons)
						{
							// Runs only when persons are not split, passing the item's person.
							editRecord.ItemRecords.AddEmptyIfNotExists(itemRecord.Person, false);
						}

						return true;
					}

					// After a cancel the unchanged record is still checked, and false is returned
					// whether or not it was removed.
					DeleteItemIfNoModifersChosen(editRecord, itemRecord, modifersData);
					return false;
				}
			}

			// Without the dialog the model result always replaces the record, even when nothing
			// changed.
			itemRecord = SetResultFromModifiersEditModel(editRecord, itemRecord, modifersData); // Установка модификаторов
			if (DeleteItemIfNoModifersChosen(editRecord, itemRecord, modifersData))
				return false;

			return true;
		}

		/// <summary>
		/// Returns true when it removed the item. Only new items are removed; existing items stay
		/// even if required modifiers are unfilled.
		/// </summary>
		private bool DeleteItemIfNoModifersChosen(
			DeliveryOrderEditRecord editRecord,
			OrderItemParentProductRecord itemRecord,
			ModifiersEditViewModel modifersData)
		{
			if (editRecord == null)
				throw new ArgumentNullException(nameof(editRecord));

			if (itemRecord == null)
				throw new ArgumentNullException(nameof(itemRecord));

			if (modifersData == null)
				throw new ArgumentNullException(nameof(modifersData));

			//продукт был сразу отменен так как пользователь отменил выбор модификатора, обязательного для этого продукта.
			if (itemRecord.IsNewItem && itemRecord.HaveDeletedRequiredModifers())
			{
				// Removing a required modifier is the one case that shows a message naming the
				// product. The unfilled-modifier case below removes silently.
				GuiUtil.ShowInfoMessage(MainFormInstance.MainForm,
					string.Format(Properties.Resources.CantAddProductWithRequiredInvalidModifier, itemRecord.NotNullProduct.NameLocal));

				editRecord.ItemRecords.RemoveItem(itemRecord);
				return true;
			}

			if (itemRecord.IsNewItem)
			{
				if (modifersData.HasRequiredUnfilledGroupModifiers || modifersData.HasRequiredUnfilledSimpleModifiers)
				{
					//продукт был сразу отменен так как пользователь отменил выбор модификатора
					editRecord.ItemRecords.RemoveItem(itemRecord);
					return true;
				}
			}

			return false;
		}


		/// <summary>
		/// The new record is fully priced (children, predefined price, modifier sum) before it
		/// replaces the old one. The bulk wrapper is disposed at the end of the using block even if
		/// a step throws.
		/// </summary>
		private OrderItemParentProductRecord SetResultFromModifiersEditModel(DeliveryOrderEditRecord deliveryOrderEditRecord, OrderItemParentProductRecord oldItem, ModifiersEditViewModel modifersEditViewModel)
		{
			using (deliveryOrderEditRecord.ItemRecords.GetBulkWrapper())
			{
				var newInstance = modifersEditViewModel.GetResultFromModel();
				UpdateRecordPriceWithChildren(deliveryOrderEditRecord, newInstance);
				newInstance.UpdatePredefinedPrice(deliveryOrderEditRecord);
				newInstance.UpdateModifiersSum();

				deliveryOrderEditRecord.ItemRecords.ReplaceItems(oldItem, newInstance, deliveryOrderEditRecord.SplitBetweenPersons);

				// The old record's ParentId locates its group. If that entry is not an
				// IOrderItemTreeGroup, the as cast yields null and no child is replaced.
				var parent = deliveryOrderEditRecord.ItemRecords[oldItem.ParentId] as IOrderItemTreeGroup;
				if (parent != null) {
					parent.ReplaceChild (oldItem, newInstance);
				}

				return newInstance;
			}
		}

		/// <summary>
		/// Returns null when the amount was raised in place, otherwise the added copy. The amount
		/// is capped: 999.5 + 1 gives min(999.999, 1000.5) = 999.999.
		/// </summary>
		public OrderItemParentProductRecord IncreaseItemAmountAndAddCopyRecordIfNeed(OrderItemParentProductRecord record, DeliveryOrderEditRecord editDelivery)
		{
			if (record == null)
				throw new ArgumentNullException(nameof(record));
			if (editDelivery == null)
				throw new ArgumentNullException(nameof(editDelivery));

			var newAmount = Math.Min(999.999m, record.Amount + 1);

			// The amount is raised in place only when current prices equal price-list prices.
			// Otherwise the one extra unit is added as a separate record.
			if (CanChangeItemAmount(record, editDelivery, newAmount, record.Amount))
			{
				record.Amount = newAmount;
				record.UpdateRecordHasRequiredModifiersExcluded(editDelivery.DeliveryTerminal, editDelivery.GetDeliveryDateTime());
				return null;
			}

			return AddCopyRecordWithNewAmount(record, editDelivery, newAmount, record.Amount);
		}

		/// <summary>
		/// Compares the sum of Price over the record and all its children with the price-list sum
		/// for those that have a product. For example, 100 + 20 against a list of 100 + 20 gives
		/// true; a discounted 90 + 20 = 110 against 120 gives false. Children without a product
		/// count only on the left.
		/// </summary>
		public bool CanChangeItemAmount(OrderItemParentProductRecord record, DeliveryOrderEditRecord editDelivery,
			decimal newAmount, decimal oldAmount)
		{
			if (record == null)
				throw new ArgumentNullException(nameof(record));
			if (editDelivery == null)
				throw new ArgumentNullException(nameof(editDelivery));

			//Считаем общую сумму продутка из двух частей:
			//1. Суммы всех продуктов вместе с модификаторами
			decimal totalSum = record.GetItemWithAllChildren().Sum(i => i.Price);
			//2. Суммы продуктов вместе с модификаторами по ценам из прайс-листа
			decimal totalSumByPriceList =record.GetItemWithAllChildren().Where(item => item.Product != null)
				.Sum(i =>
					priceListsRepository.GetPrice(i.Product, editDelivery, i.Size, i is OrderItemModifierRecord));

			//если продуты оплачиваются все одним способом, то можно менять количество, иначе - только добавлять копии
			if (totalSum == totalSumByPriceList)
				return true;
			else
				return false;
		}

		public OrderItemParentProductRecord AddCopyRecordWithNewAmount(OrderItemParentProductRecord record, DeliveryOrderEditRecord editDelivery,
			decimal newAmount, decimal oldAmount)
		{
			if (record == null)
				throw new ArgumentNullException(nameof(record));
			if (editDelivery == null)
				throw new ArgumentNullException(nameof(editDelivery));

			// The copy carries only the difference, so going from 3 to 4 copies with amount 1. A
			// null copy returns null before anything is added.
			var newRecord = record.CopyWithNewAmount(newAmount - oldAmount);
			if (newRecord == null)
				return null;

			// The copy goes to the same person as the source and is then priced and checked for
			// excluded required modifiers like any edited item.
			AddDeliveryOrderItem(editDelivery, newRecord, record.Person, false);
			UpdateRecordPriceWithChildren(editDelivery, newRecord);
			newRecord.UpdatePredefinedPrice(editDelivery);
			newRecord.UpdateModifiersSum();
			newRecord.UpdateRecordHasRequiredModifiersExcluded(editDelivery.DeliveryTerminal, editDelivery.GetDeliveryDateTime());

			if (newRecord is OrderItemRecord)
			{
				return newRecord;
			}
			editDelivery.ItemRecords.ReplaceItems(newRecord, newRecord, editDelivery.SplitBetweenPersons);

			return newRecord;
		}
		
		/// <summary>
		/// The amount never drops below 1: 2.5 becomes 1.5, while 1.5 and 1 both become 1.
		/// </summary>
		public void DecreaseItemAmount(OrderItemRecordBase record)
		{
			if (record == null)
				throw new ArgumentNullException(nameof(record));

			record.Amount = Math.Max(1m, record.Amount - 1);
		}
		
		public void DeletePaymentItem(DeliveryOrderEditRecord editRecord, DeliveryPaymentItemRecord deletedRecord)
		{
			// The external-payment permission check comes first, so an externally processed prepay
			// without the permission gets the permission message. Prepays are never removed here.
			if (deletedRecord.IsExternal && deletedRecord.IsProcessedExternally && !Permission.CAN_DELETE_EXTERNAL_PAYMENTS.IsAllowedForCurrentUser)
			{
				GuiUtil.ShowInfoMessage(MainFormInstance.MainForm, string.Format(Properties.Resources.CurrentUserCannotDeleteExternalPaymentsFormat, Permission.CAN_DELETE_EXTERNAL_PAYMENTS.LocalName));
			}
			else if (deletedRecord.IsPrepay)
			{
				GuiUtil.ShowInfoMessage(
					MainFormInstance.MainForm,
					string.Format(Properties.Resources.CannotDeletePrepay, "braratroFront"));
			}
			else
			{
				editRecord.PaymentItemRecords.RemoveRecord(deletedRecord);
			}
		}

		/// <summary>
		/// The restrictions hash is reset only when a deletion actually happened, and the log
		/// records the old hash before it is cleared.
		/// </summary>
		public void DeleteItemAndManagetHash(DeliveryOrderEditRecord editRecord, OrderItemPersonRecord deletedItem)
		{
			if (DeleteItem(editRecord, deletedItem))
			{
				Log.InfoFormat("Order item {0} with product Id {1} is deleted from delivery {2} (order Id = {3}). Last verified delivery restrictions hash {4} is reset to null now.",
					deletedItem.Id, deletedItem.Product?.Id, editRecord.DeliveryId, editRecord.OrderId,
					editRecord.LastVerifiedDeliveryRestrictionsHash);

				editRecord.LastVerifiedDeliveryRestrictionsHash = null;
			}
		}

		/// <summary>
		/// Unprinted parent products and modifiers are removed from the collection, and printed
		/// records are marked deleted instead. Any other type is left alone and false is returned.
		/// Sums are recalculated in every case.
		/// </summary>
		public bool DeleteItem(DeliveryOrderEditRecord editRecord, OrderItemPersonRecord deletedItem)
		{
			bool itemDeleted = false;

			// When deletedItem is not an OrderItemRecordBase, the short-circuit enters this branch
			// without using itemRecord.
			if (!(deletedItem is OrderItemRecordBase itemRecord) || !itemRecord.IsPrinted)
			{
				if (deletedItem is OrderItemParentProductRecord)
				{
					editRecord.ItemRecords.RemoveItem(deletedItem as OrderItemParentProductRecord);
					itemDeleted = true;
				}
				else if (deletedItem is OrderItemModifierRecord)
				{
					editRecord.ItemRecords.RemoveModifier(deletedItem as OrderItemModifierRecord);
					itemDeleted = true;
				}
			}
			else
			{
				// A single printed item goes through the same path as a batch. A null terminal
				// throws ArgumentNullException.
				itemDeleted = DeletePrintedItem(editRecord.DeliveryTerminal, itemRecord.AsSequence());
			}

			editRecord.RecalculateSums(true);
			return itemDeleted;
		}

		/// <summary>
		/// Returns false without marking anything when the permission is missing or the dialog is
		/// cancelled. Otherwise every item is marked with the same method and comment.
		/// </summary>
		private static bool DeletePrintedItem(DeliveryTerminal deliveryTerminal, IEnumerable<OrderItemRecordBase> printedItemsToDelete)
		{
			if (deliveryTerminal == null)
				throw new ArgumentNullException(nameof(deliveryTerminal));
			if (printedItemsToDelete == null)
				throw new ArgumentNullException(nameof(printedItemsToDelete));

			// Проверка прав на удаление напечатанных
			if (!Permission.CAN_DELETE_PRINTED.IsAllowedForCurrentUser)
			{
				GuiUtil.ShowInfoMessage(MainFormInstance.MainForm, string.Format(Brarovo.Plugin.Delivery.Properties.Resources.CurrentUserCannotDeleteCurtainOrderItemsFormat, Permission.CAN_DELETE_PRINTED.LocalName));
				return false;
			}

			// The sequence is materialised once, because it is used for the names, the modifier
			// test and the marking loop.
			var removedItemsArray = printedItemsToDelete.ToArray();

			//окно запроса причины удаления. после нажатия на OK заполняются коментарии и способ удаления для каждого OrderItemRecordBase.
			DeletionMethod removingMethod = ShowDeletionMethodForm(
				string.Join(", ", removedItemsArray.Select(itemRecord => (itemRecord is CompoundOrderItemRecord) ? ((CompoundOrderItemRecord)itemRecord).PrimaryComponent.Product.NameLocal : itemRecord.Product.NameLocal)).TrimWithEllipsis(MaxLenghtProductNames),
				removedItemsArray.Any(HasNotDeletedModifiers),
				deliveryTerminal);
			//Отмена удаления
			if (removingMethod == null)
				return false;

			//удаляем каждый item
			foreach (OrderItemRecordBase removedItem in removedItemsArray)
			{
				removedItem.MarkDeleted(removingMethod);
			}

			return true;
		}

		/// <summary>
		/// Only parent product records can carry modifiers here; any other record counts as having
		/// none.
		/// </summary>
		private static bool HasNotDeletedModifiers(OrderItemRecordBase record)
		{
			var notDeletedGroupModifier = record as OrderItemParentProductRecord;

			return notDeletedGroupModifier != null && notDeletedGroupModifier.HasNotDeletedModifiers;
		}

		/// <summary>
		/// Returns null on any dialog result other than OK. Otherwise it returns the removal type
		/// and comment the dialog stored in the model.
		/// </summary>
		private static DeletionMethod ShowDeletionMethodForm(
			string productName,
			bool haveModifiers,
			DeliveryTerminal deliveryTerminal)
		{
			var deletionMethodModel = new DeletionMethodModel(productName, haveModifiers, deliveryTerminal);
			var deletionMethodController = new OrderItemDeletionFormController(deletionMethodModel);
			using (var deletionMethodForm = new OrderItemDeletionForm(
				deletionMethodModel, deletionMethodController))
			{
				if (deletionMethodForm.ShowDialog() != DialogResult.OK)
				{
					return null;
				}

				return new DeletionMethod(deletionMethodModel.SelectedRemovalType)
				{
					Comment = deletionMethodModel.Comment
				};
			}
		}
	}

	#endregion
}
