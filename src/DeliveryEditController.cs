using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reactive.Disposables;
using System.Windows.Forms;
using Brarovo.Common.Services.DeliveryServices.NomenclatureNamesFormatter;
using Brarovo.Common.Services.DeliveryServices.Restrictions;
using Brarovo.Data;
using Brarovo.Framework.Autorefreshers;
using Brarovo.Framework.Common;
using Brarovo.Framework.Contracts.MoneyText;
using Brarovo.Framework.Data;
using Brarovo.Framework.Printing.PrintableModels.Text;
using Brarovo.Framework.UI.Common;
using Brarovo.Framework.UI.Common.Document;
using Brarovo.PluginInterfaces.BraratroCard5;
using Brarovo.Plugin.Delivery.Configuration;
using Brarovo.Plugin.Delivery.Delivery;
using Brarovo.Plugin.Delivery.DeliveryTerminals;
using Brarovo.Plugin.Delivery.Delivery.DeliveryEditor;
using Brarovo.Plugin.Delivery.Delivery.DeliveryEditor.OrderRecords;
using Brarovo.Plugin.Delivery.Delivery.DeliveryEditor.PaymentItems;
using Brarovo.Plugin.Delivery.Delivery.DeliveryEditor.PaymentItems.BraratroCard5.MVC.Controllers;
using Brarovo.Plugin.Delivery.BraratroCard5;
using Brarovo.Plugin.Delivery.Services;
using Brarovo.UI.AccountingBalance;
using Brarovo.UI.BRDCustomers.Cities;
using Brarovo.UI.BRDCustomers.DeliveryCourierFees;
using Brarovo.UI.Common;
using Brarovo.UI.Common.Controllers;
using Brarovo.UI.Common.Entities;
using Brarovo.UI.Common.Helpers;
using Brarovo.UI.CourierAssignment;
using Brarovo.UI.BraratroCard5;
using Brarovo.UI.BraratroFront.Restrictions;
using Brarovo.UI.PrintTools;

namespace Brarovo.Plugin.Delivery
{
	internal sealed partial class DeliveryEditController : CachedEntityEditController<DeliveryOrder, DeliveryOrderEditRecord>
	{
		private const int MaxLenghtProductNames = 150;
		private const int MaxDiffBetweenPredictionTimeAndDeliveryTimeInMinutes = 5;
		private readonly DeliveryOrderRepository deliveryOrderRepository;
		private readonly CitiesRepository citiesRepository;
		private readonly PriceListsRepository priceListsRepository;
		private readonly DeliveryTerminalRepository deliveryTerminalRepository;
		private readonly StopListRepository stopListRepository;
		private readonly DeliveryExchangeStateRepository deliveryExchangeStateRepository;
		private readonly BraratroCard5.BraratroCard5ServiceFacade braratroCard5ServiceFacade;
		private readonly IDeliveryStreetAddressRepository deliveryStreetAddressRepository;
		private readonly BraratroCard51Settings braratroCard51Settings;
		private DynamicBraratroCard5Controller braratroCard5Controller;

		public DeliveryEditController(
			DeliveryOrderRepository deliveryOrderRepository,
			StopListRepository stopListRepository,
			DeliveryExchangeStateRepository deliveryExchangeStateRepository,
			DeliveryTerminalRepository deliveryTerminalRepository,
			PriceListsRepository priceListsRepository,
			CitiesRepository citiesRepository,
			BraratroCard5.BraratroCard5ServiceFacade braratroCard5ServiceFacade,
			BraratroCard5LicenseManager braratroCard5LicenseManager,
			IDeliveryStreetAddressRepository deliveryStreetAddressRepository,
			bool forceApplyBraratroCard5 = true)
		{
			this.deliveryOrderRepository = deliveryOrderRepository;
			this.stopListRepository = stopListRepository;
			this.priceListsRepository = priceListsRepository;
			this.deliveryExchangeStateRepository = deliveryExchangeStateRepository;
			this.citiesRepository = citiesRepository;
			this.deliveryTerminalRepository = deliveryTerminalRepository;
			this.braratroCard5ServiceFacade = braratroCard5ServiceFacade;
			this.deliveryStreetAddressRepository = deliveryStreetAddressRepository;
			braratroCard51Settings = Brarovo.UI.BraratroCard5.BraratroCard51SettingsRepository.Instance.TryGetSingleton;

			BraratroCard5Status = new BraratroCard5Status(braratroCard5LicenseManager, forceApplyBraratroCard5);

			if (BraratroCard5Status.ShouldApplyBraratroCard5())
			{
				braratroCard5Controller = new DynamicBraratroCard5Controller(braratroCard5ServiceFacade, priceListsRepository);
			}
		}

		public DynamicBraratroCard5Controller BraratroCard5Controller => braratroCard5Controller;
		public BraratroCard5Status BraratroCard5Status { get; private set; }

		public void SetDeliveryProblem(DeliveryOrderEditRecord orderEditRecord)
		{
			var problemModel = new DeliveryProblemModel
				{
					CanEditProblem = orderEditRecord.CanEditProblem,
					HasProblem = orderEditRecord.Problem.HasProblem,
					Problem = orderEditRecord.Problem.Problem
				};
			using (var form = new DeliveryProblemForm(problemModel))
			{
				if (form.ShowDialog() == DialogResult.OK)
				{
					var problem = new DeliveryProblem(problemModel.HasProblem, StringExtensions.TrimSafe(problemModel.Problem));
					orderEditRecord.Problem = problem;
				}
			}
		}

		public void CancelDelivery(DeliveryOrderEditRecord orderEditRecord, DeliveryOrderEditControl control)
		{
			// Closed orders and orders with a prepayment can only be cancelled from the front, so
			// the editor stops here before asking anything.
			if (orderEditRecord.DeliveryStatus == DeliveryStatus.CLOSED
			    || orderEditRecord.PaymentItemRecords.Any(i => i.IsPrepay))
			{
				GuiUtil.ShowInfoMessage(control, Properties.Resources.OrderContainsProcessedPaymentToCancelDeliveryGoToBraratroFront);
				return;
			}
			if (orderEditRecord.DeliveryStatus.NotIn(DeliveryStatus.UNCONFIRMED, DeliveryStatus.NEW))
			{
				GuiUtil.ShowInfoMessage(control, Properties.Resources.DeliveryWaitingOrOnWayToCancelDeliveryGoToBraratroFront);
				return;
			}
			// Printed items must be deleted first; declining the question or failing the deletion
			// leaves the order untouched.
			if (orderEditRecord.ItemRecords.HasPrintedNotDeletedItems)
			{
				if (GuiUtil.ShowYesNoMessageBox(control, string.Format(Properties.Resources.ConfirmCancelDeliveryWithPrintedItems, orderEditRecord.ItemRecords.GetNumberOfPrintedItems())) == DialogResult.Yes)
				{
					if (!DeletePrintedItem(orderEditRecord.DeliveryTerminal, orderEditRecord.ItemRecords.GetPrintedNotDeletedItems()))
					{
						return;
					}
				}
				else
				{
					return;
				}
			}
			if (orderEditRecord.PaymentItemRecords.Any(i => i.IsExternal && i.IsProcessedExternally))
			{
				GuiUtil.ShowInfoMessage(control,
					Properties.Resources.NeedDeleteExternalPaymentItemsBeforeCancelDelivery);
				return;
			}
			// Unsaved edits are validated before cancelling, because the edited record, not the
			// stored order, is what gets saved as cancelled.
			if (orderEditRecord.IsChanged)
			{
				if (!ValidateRecord(orderEditRecord))
				{
					return;
				}
			}
			// Only other parts of a split order that are still not cancelled add the extra
			// warning; the order itself is excluded so it never counts against itself.
			var splitDeliveryCancelMessage = deliveryOrderRepository
				.LoadSplitDeliveryOrders(orderEditRecord.SourceDeliveryOrder)
				.Except(orderEditRecord.SourceDeliveryOrder.AsSequence())
				.Any(order => order.DeliveryStatus != DeliveryStatus.CANCELLED)
					? Properties.Resources.DeliverySplitByCashRegistersCancelAdditionalMessage
					: string.Empty;
			var cancellationReasonModel = new DeliveryCancelCauseModel
				{
					DeliveryCancelCause = orderEditRecord.DeliveryCancelCause,
					DeliveryCancelComment = orderEditRecord.DeliveryCancelComment
				};
			using (var form = new DeliveryCancelCauseForm(cancellationReasonModel, splitDeliveryCancelMessage))
			{
				if (form.ShowDialog(control) == DialogResult.OK)
				{
					orderEditRecord.DeliveryStatus = DeliveryStatus.CANCELLED;
					orderEditRecord.DeliveryDisplayStatus = DeliveryOrderDisplayStatus.Cancelled;
					orderEditRecord.DeliveryCancelCause = cancellationReasonModel.DeliveryCancelCause;
					orderEditRecord.DeliveryCancelComment = cancellationReasonModel.DeliveryCancelComment;

					// Cancelling discards all payments and every unprinted item; printed items
					// stay so the kitchen record of them survives.
					orderEditRecord.PaymentItemRecords.Clear();
					orderEditRecord.ItemRecords.RemoveAll(
						i => i is OrderItemRecordBase && !((OrderItemRecordBase)i).IsPrinted);

					// A cancelled order returns to the terminal it came from, undoing a terminal
					// change that was only edited and never saved.
					if (orderEditRecord.PreviousDeliveryTerminal != null
					    && !Equals(orderEditRecord.PreviousDeliveryTerminal, orderEditRecord.DeliveryTerminal))
					{
						orderEditRecord.DeliveryTerminal = orderEditRecord.PreviousDeliveryTerminal;
					}

					// A guest is empty when it is not the root and no item references it; these
					// are dropped after unprinted items are removed.
					var emptyGuests = orderEditRecord.ItemRecords.GetAllGuests()
						.Where(guest => !guest.IsRoot
										&& !orderEditRecord.ItemRecords.GetAllItems()
											.Any(itemRecord => itemRecord.Person.Equals(guest))).ToList();

					// If every person would be removed, the first empty guest is kept so the order
					// never ends up with zero persons.
					if (emptyGuests.Count > 0 && orderEditRecord.ItemRecords.CountPersons == emptyGuests.Count)
					{
						emptyGuests.RemoveAt(0);
					}

					orderEditRecord.ItemRecords.RemoveAll(emptyGuests);

					// создаем или обновляем заказ
					var order = CreateOrUpdateEntity(orderEditRecord);
					// Cancel time comes from the record's own time provider, so it follows the
					// terminal's clock rather than the workstation's.
					order.CancelTime = orderEditRecord.DateTimeProvider.Now.DateTime;

					var saveResult = deliveryOrderRepository.CancelDelivery(order);

					ProcessDeliveryOrdersSaveResult(orderEditRecord, saveResult, control);
				}
			}
		}

		/// <summary>
		/// Закрытие активной вкладки доставки
		/// </summary>
		/// <param name="record"></param>
		public void CloseDeliveryTab(DeliveryOrderEditRecord record)
		{
			DeliveryOrderTabManager.Instance.CloseDeliveryTabPage(record);
		}

		/// <summary>
		/// Переход к черновику доставки и обратно
		/// </summary>
		/// <param name="deliveryEditRecord"></param>
		public void SwitchBetweenDeliveryAndDrafts(DeliveryOrderEditRecord deliveryEditRecord)
		{
			if (!deliveryEditRecord.IsDraft)
			{
				OpenOrSwitchToDrafts(deliveryEditRecord.DeliveryId);
			}
			else
			{
				OpenOrSwitchToDeliveryfromDraft((DeliveryOrderDraft)deliveryEditRecord.SourceDeliveryOrder);
			}
		}

		/// <summary>
		/// Открывает список черновиков по доставке с указанным Id
		/// </summary>
		/// <param name="deliveryOrderId"></param>
		private void OpenOrSwitchToDrafts(Guid deliveryOrderId)
		{
			DeliveryOrderTabManager.Instance.OpenDeliveryOrderDrafts(deliveryOrderId);
		}

		/// <summary>
		/// Открывает или переключается на редактирование доставки из черновика
		/// </summary>
		/// <param name="deliveryOrderDraft"></param>
		private void OpenOrSwitchToDeliveryfromDraft(DeliveryOrderDraft deliveryOrderDraft)
		{
			DeliveryOrderTabManager
				.Instance
				.EditDeliveryOrder(deliveryOrderDraft.DeliveryOrder.Id);
		}

		public bool DeleteDraft(DeliveryOrderEditRecord deliveryOrder)
		{
			var dialogResult = GuiUtil.ShowYesNoMessageBox(MainFormInstance.MainForm, Properties.Resources.DeleteDraftConfirmation);

			if (dialogResult != DialogResult.Yes)
			{
				return false;
			}

			// Drafts always belong to a delivery, so both branches resolve to the id of the real
			// delivery whose drafts are deleted.
			var sourceDeliveryOrderId = !deliveryOrder.IsDraft
				? deliveryOrder.DeliveryId
				: ((DeliveryOrderDraft)deliveryOrder.SourceDeliveryOrder).DeliveryOrder.Id;

			var updatedDrafts = deliveryOrderRepository.DeleteDeliveryOrderDraft(sourceDeliveryOrderId);

			deliveryOrder.HasConflict = false;

			// Null means nothing was deleted; then no tabs, conflict flags or grid rows are
			// touched.
			if (updatedDrafts != null)
			{
				foreach (var draft in updatedDrafts)
				{
					// Tabs of other drafts are keyed by the string form of each returned draft, so
					// those tabs close along with the drafts.
					var anotherTabDeliveryOrderId = draft.ToString();
					TabManager.INSTANCE.DeleteTabIfExists(anotherTabDeliveryOrderId);
				}

				var campaignEditControl = (DeliveryOrderEditControl)TabManager
					.INSTANCE
					.GetControlById(sourceDeliveryOrderId.ToString());

				if (campaignEditControl != null)
				{
					campaignEditControl.EditDelivery.HasConflict = false;
					campaignEditControl.HideConflictPanel();
				}

				UpdateDeliveriesGrid(sourceDeliveryOrderId, false);
			}

			return true;
		}

		public override bool CheckForClose(DeliveryOrderEditRecord editRecord)
		{
			// A read-only record cannot hold unsaved changes, so closing it never needs to ask.
			if (!editRecord.CanEdit)
			{
				return true;
			}

			return base.CheckForClose(editRecord);
		}

		private void SaveWithoutValidation(DeliveryOrderEditRecord record, DeliveryOrderEditControl control)
		{
			// Whatever happens while saving, the record goes back to the Editing step when the
			// block ends.
			using (Disposable.Create(() => { record.EditingStep = DeliveryEditingStep.Editing; }))
			{
				var result = SaveData(record);
				ProcessDeliveryOrdersSaveResult(record, result, control);
			}
		}

		public void Save(DeliveryOrderEditRecord record, DeliveryOrderEditControl control)
		{
			// The payment limit check runs first, for every save, including orders that were
			// already sent.
			if (!CheckBraratroCard5PaymentsMaxLimit(record))
			{
				return;
			}

			// Orders already sent skip all dialogs and checks below and are saved as they are.
			if (!record.NotSentYet)
			{
				SaveWithoutValidation(record, control);
				return;
			}

			if (DeliveryBrarovoProperties.Instance.IsEnableToSaveDeliveryWithoutTerminal
			    && record.IsNotSavedDeliveryOrder
			    && record.DeliveryTerminal == null)
			{
				var saveDeliveryWithoutTerminalDialogResult = GetSaveDeliveryWithoutTerminalDialogResult(
					record.CanAssignDeliveryTerminalAutomatically);
				// No means the user wants a terminal picked from the address; the order is not
				// saved in this call.
				if (saveDeliveryWithoutTerminalDialogResult == DialogResult.No)
				{
					AssignDeliveryTerminalByAddress(record);
					return;
				}
				if (saveDeliveryWithoutTerminalDialogResult == DialogResult.Cancel)
				{
					// отменяем сохранение доставки
					return;
				}
			}

			// The Confirm flags make each question appear once per record, so a repeated save does
			// not ask again.
			if (record.IsSavedDeliveryOrder && record.Problem.HasProblem && !record.ConfirmSaveProblemDelivery)
			{
				if (GuiUtil.ShowYesNoMessageBox(control, Properties.Resources.ConfirmSaveProblemDelivery, Properties.Resources.ProblemCaption) == DialogResult.Yes)
				{
					record.ConfirmSaveProblemDelivery = true;
				}
				else
				{
					return;
				}
			}

			if (record.DeliveryTerminalTimeZoneNotFound && !record.ConfirmSaveTerminalTimeZoneNotFound)
			{
				var questionMessage = string.Format(
					Brarovo.GuiCommon.Properties.Resources.ConfirmDataIsCorrect,
					Properties.Resources.DeliveryTerminalTimeZoneNotFound,
					Environment.NewLine);

				if (GuiUtil.ShowYesNoMessageBox(control, questionMessage) == DialogResult.Yes)
				{
					record.ConfirmSaveTerminalTimeZoneNotFound = true;
				}
				else
				{
					return;
				}
			}

			if (!CheckExistSimilarCustomersInBlackList(record))
			{
				return;
			}

			var discountCardOfRecommendedDiscountType = ServiceFactory
				.Instance
				.DiscountsService
				.TryFindDiscountCard(record.CustomerCardNumber);

			// The recommended discount is offered once per record whatever the answer, so
			// declining it is not asked again on the next save.
			if (discountCardOfRecommendedDiscountType != null && !record.CustomerRecommendedDiscountOfferMessageShown)
			{
				var systemMessage = string.Format(
					Properties.Resources.CustomerHasRecommedndedDiscount,
					discountCardOfRecommendedDiscountType.Type.NameLocal);
				var dialogResult =
					GuiUtil.ShowYesNoMessageBox(
						MainFormInstance.MainForm,
						systemMessage,
						Properties.Resources.DiscountsAndIncreases);

				if (dialogResult == DialogResult.Yes)
				{
					ServiceFactory.Instance.DiscountsService
						.AddCardDiscount(
							discountCardOfRecommendedDiscountType,
							record.CustomerCardNumber,
							record);
				}

				record.CustomerRecommendedDiscountOfferMessageShown = true;
			}

			CalculateTotalStopListBalances(record);

			// PreValidation lasts only through the checks in the block below and is reset to
			// Editing when the block ends, even on an early return.
			record.EditingStep = DeliveryEditingStep.PreValidation;
			int? defaultTerminalDeliveryDurationInMinutes = null;
			string deliveryConfirmationMessage;
			using (Disposable.Create(() => { record.EditingStep = DeliveryEditingStep.Editing; }))
			{
				if (!ValidateRecord(record))
				{
					return; // мы не можем отправить доставку, если она не валидна
				}

				IDeliveryRestrictionItem deliveryDelayPredictionRestriction = null;
				if (CanCheckDeliveryTerminalRestrictions(record))
				{
					var checkResult = ValidateDeliveryTerminalRestrictions(record);
					if (!checkResult.Allowed)
					{
						return; // мы не можем отправить доставку, если она не проходит ограничения текущего терминала
					}
					var isCorrectDeliveryDelayPrediction = CheckDeliveryDelayPrediction(record, checkResult);
					// Null from the prediction check means the user chose to drop the order:
					// changes are cancelled and the tab closed, then the next check returns.
					if (isCorrectDeliveryDelayPrediction == null)
					{ // Закрываем окно без сохранения
						record.CancelChanging();
						CloseDeliveryTab(record);
					}
					if (isCorrectDeliveryDelayPrediction != true)
					{
						return; // мы не можем отправить доставку, если неправильно предсказано время доставки
					}
					deliveryDelayPredictionRestriction = checkResult.RestrictionItem;
					defaultTerminalDeliveryDurationInMinutes = checkResult.DefaultTerminalDeliveryDurationInMinutes;
				}

				// True means confirmations were refreshed for an order already sent to the
				// kitchen; the document needs no save then.
				if (HandleAutoAdditionAndDeliveryCost(record, deliveryDelayPredictionRestriction, control))
				{
					// если обновляем подтверждения после отправки доставки в кухню,
					// то нам нет смысла сохранять док-то, но его обязательно нужно обновить
					return;
				}

				deliveryConfirmationMessage = UpdateConfirmation(record, control);
			}

			// The duration is stored only after all checks pass; it stays null when terminal
			// restrictions were not checked.
			record.DefaultTerminalDeliveryDurationInMinutes = defaultTerminalDeliveryDurationInMinutes;
			record.EditingStep = DeliveryEditingStep.Validation;

			// The order is moved only when both the new and the stored terminal are known and
			// differ; otherwise it is saved in place.
			if (record.DeliveryTerminal == null || record.SourceDeliveryOrder?.DeliveryTerminal == null ||
				record.DeliveryTerminal.Equals(record.SourceDeliveryOrder.DeliveryTerminal))
			{
				//не надо двигать
				using (Disposable.Create(() => { record.EditingStep = DeliveryEditingStep.Editing; }))
				{
					var result = Save(record);
					// The confirmation text is shown only after a successful save and only when it
					// is not empty.
					if (result.Succeed && !deliveryConfirmationMessage.IsNullOrEmpty())
					{
						GuiUtil.ShowInfoMessage(MainFormInstance.MainForm,
							deliveryConfirmationMessage,
							Properties.Resources.DeliveryConfirmation);
					}

					ProcessDeliveryOrdersSaveResult(record, result, control);
				}

				return;
			}

			Move(record, control, deliveryConfirmationMessage);
		}

		public void Move(DeliveryOrderEditRecord record, DeliveryOrderEditControl control, string deliveryConfirmationMessage)
		{
			var deliveryOrderForMove = deliveryOrderRepository.Load(record.DeliveryId);
			if (deliveryOrderForMove == null)
			{
				GuiUtil.ShowErrorMessage(MainFormInstance.MainForm,
					Properties.Resources.CannotLoadDelivery);
				return;
			}

			// Printed items already deleted in the editor are copied onto the freshly loaded order
			// so they are not counted as printed below.
			foreach (var item in record.ItemRecords.GetAllItemsWithChildren().Where(i => i.IsDeleted && i.IsPrinted))
			{
				var doi = deliveryOrderForMove.Items.FirstOrDefault(i => i.Id == item.Id);
				if (doi != null)
				{
					doi.Deleted = true;
					doi.DeletionMethod = item.DeletionMethod;
				}
			}

			// Items that are not deleted and have any kitchen status count as printed; moving them
			// means deleting them on the old terminal.
			var printedItems = deliveryOrderForMove
				.Items
				.Where(i => !i.Deleted && i.Status != KitchenStatus.NONE)
				.ToArray();

			if (printedItems.Any())
			{
				if (GuiUtil.ShowOkCancelMessageBox(control, string.Format(Properties.Resources.ConfirmMoveDeliveryWithPrintedItems, printedItems.Length)) != DialogResult.OK)
				{
					return;
				}

				if (deliveryOrderForMove.DeliveryTerminal == null)
				{
					throw new ArgumentException("editRecord.DeliveryTerminal should not be null while deleting printed items.", nameof(record));
				}

				if (!Permission.CAN_DELETE_PRINTED.IsAllowedForCurrentUser)
				{
					GuiUtil.ShowInfoMessage(
						MainFormInstance.MainForm,
						string.Format(Properties.Resources.CurrentUserCannotDeleteCurtainOrderItemsFormat,
							Permission.CAN_DELETE_PRINTED.LocalName));
					return;
				}

				// Product names are joined and cut to MaxLenghtProductNames characters for the
				// prompt; a null method means the user cancelled.
				var deletionMethod = ShowDeletionMethodForm(string.Join(", ", printedItems.Select(itemRecord =>
					itemRecord.Product.NameLocal)).TrimWithEllipsis(MaxLenghtProductNames), printedItems.Any(i =>
						i.Modifiers.Any(im => !im.Deleted)), deliveryOrderForMove.DeliveryTerminal);

				if (deletionMethod == null)
				{
					return;
				}

				// Each printed item and its live modifiers get the same deletion method as the
				// item.
				foreach (var dop in printedItems)
				{
					dop.Deleted = true;
					dop.DeletionMethod = deletionMethod;
					foreach (var im in dop.Modifiers.Where(m => !m.Deleted))
					{
						im.Deleted = true;
						im.DeletionMethod = deletionMethod;
					}
				}
			}

			// The loaded order is cancelled on the old terminal and stripped of its courier data;
			// the moved copy is created from the record by MoveData.
			deliveryOrderForMove.DeliveryStatus = DeliveryStatus.CANCELLED;
			// Cancel time uses the old terminal's clock; the terminal is only known non-null here
			// when printed items were checked.
			deliveryOrderForMove.CancelTime = deliveryOrderForMove.DeliveryTerminal.GetDateTimeProvider().DateTimeProvider.Now.DateTime;
			deliveryOrderForMove.DeliveryCancelCause = EntityManager.INSTANCE.Get<DeliveryCancelCause>(PredefinedGuids.DELIVERY_CANCEL_CAUSE_MOVE.Id);
			deliveryOrderForMove.Courier = null;
			deliveryOrderForMove.EcsData = new DeliveryExternalCourierServiceData();
			deliveryOrderForMove.IsCourierSelectedManually = false;

			if (record.DeliveryTerminal == null)
			{
				throw new ArgumentNullException(nameof(record.DeliveryTerminal));
			}

			var message = string.Format(Properties.Resources.MoveDeliveryToNewTerminalFormat, record.DeliveryTerminal.DisplayName);
			deliveryOrderForMove.DeliveryCancelComment = message;

			// The move note is appended to an existing comment with a space, or becomes the
			// comment when there is none.
			deliveryOrderForMove.Comment = deliveryOrderForMove.Comment.IsNullOrEmpty() ? message : deliveryOrderForMove.Comment + " " + message;

			using (Disposable.Create(() => { record.EditingStep = DeliveryEditingStep.Editing; }))
			{
				var saveResult = MoveData(record, deliveryOrderForMove);
				if (saveResult.Succeed && !deliveryConfirmationMessage.IsNullOrEmpty())
				{
					GuiUtil.ShowInfoMessage(
						MainFormInstance.MainForm,
						deliveryConfirmationMessage,
						Properties.Resources.DeliveryConfirmation);
				}

				ProcessDeliveryOrdersSaveResult(record, saveResult, control);
			}
		}
	}
}
