/*
 * Drives the delivery order editor: each public method takes a DeliveryOrderEditRecord plus, where
 * dialogs need a parent, its DeliveryOrderEditControl, asks the operator through message boxes and
 * forms, and writes the outcome back to the record or through DeliveryOrderRepository. Save runs a
 * fixed chain of gates: payment limits, terminal choice, problem and time-zone confirmations,
 * black list, discount offer, stop-list balances, validation, terminal restrictions and
 * confirmation. It then either saves in place or hands over to Move when the order's terminal
 * changed. While these steps run, the record's EditingStep is set to PreValidation or Validation,
 * and Disposable.Create puts it back to Editing on every exit from the guarded block. Pricing,
 * delivery time and history-copy helpers share the price-list repository and the record's terminal
 * and clock.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reactive.Disposables;
using System.Windows.Forms;
using Brarovo.Common.Services.DeliveryServices.Restrictions;
using Brarovo.Data;
using Brarovo.Framework.Common;
using Brarovo.Framework.Data;
using Brarovo.Framework.UI.Common;
using Brarovo.Plugin.Delivery.Configuration;
using Brarovo.Plugin.Delivery.Delivery;
using Brarovo.Plugin.Delivery.DeliveryTerminals;
using Brarovo.Plugin.Delivery.Delivery.DeliveryEditor;
using Brarovo.Plugin.Delivery.Delivery.DeliveryEditor.History;
using Brarovo.Plugin.Delivery.Delivery.DeliveryEditor.OrderRecords;
using Brarovo.Plugin.Delivery.Delivery.DeliveryEditor.PaymentItems.IikoCard5.MVC.Controllers;
using Brarovo.Plugin.Delivery.BraratroCard5;
using Brarovo.Plugin.Delivery.Services;
using Brarovo.UI.BRDCustomers.Cities;
using Brarovo.UI.Common;
using Brarovo.UI.Common.Controllers;
using Brarovo.UI.Common.Helpers;
using Brarovo.UI.BraratroCard5;
using Brarovo.UI.Validation;

namespace Brarovo.Plugin.Delivery
{
	internal sealed partial class DeliveryEditController : CachedEntityEditController<DeliveryOrder, DeliveryOrderEditRecord>
	{
		/// <summary>
		/// Upper length of the comma-joined product names shown in the deletion-method form during
		/// Move; longer text is cut with an ellipsis.
		/// </summary>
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
		/// <summary>
		/// Read once at construction from the settings repository's singleton and kept for the
		/// controller's lifetime.
		/// </summary>
		private readonly BraratroCard51Settings braratroCard51Settings;
		/// <summary>
		/// Created only when BraratroCard5Status says the card applies; otherwise it stays null,
		/// and so does the BraratroCard5Controller property.
		/// </summary>
		private DynamicIikoCard5Controller braratroCard5Controller;

		/// <summary>
		/// forceApplyBraratroCard5 defaults to true and is passed on to BraratroCard5Status, which
		/// decides together with the license manager whether the card controller is built.
		/// </summary>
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
				braratroCard5Controller = new DynamicIikoCard5Controller(braratroCard5ServiceFacade, priceListsRepository);
			}
		}

		public DynamicIikoCard5Controller BraratroCard5Controller => braratroCard5Controller;
		/// <summary>
		/// Assigned only in the constructor, so the card decision made there holds for the
		/// controller's whole life.
		/// </summary>
		public BraratroCard5Status BraratroCard5Status { get; private set; }

		/// <summary>
		/// The dialog edits a model copied from the record, so pressing Cancel leaves the record
		/// untouched. Only on OK does the record get a new DeliveryProblem, with its text trimmed.
		/// </summary>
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

		/// <summary>
		/// Runs guard checks in order, and each can stop the cancel with a message. A closed or
		/// prepaid order is refused first, then any status other than UNCONFIRMED or NEW. Printed
		/// items must be confirmed and deleted, processed external payments refused, and a changed
		/// record must validate. Only then is the cancel-cause dialog shown.
		/// </summary>
		public void CancelDelivery(DeliveryOrderEditRecord orderEditRecord, DeliveryOrderEditControl control)
		{
			if (orderEditRecord.DeliveryStatus == DeliveryStatus.CLOSED
			    || orderEditRecord.PaymentItemRecords.Any(i => i.IsPrepay))
			{
				GuiUtil.ShowInfoMessage(control, Properties.Resources.OrderContainsProcessedPaymentToCancelDeliveryGoToIikoFront);
				return;
			}
			if (orderEditRecord.DeliveryStatus.NotIn(DeliveryStatus.UNCONFIRMED, DeliveryStatus.NEW))
			{
				GuiUtil.ShowInfoMessage(control, Properties.Resources.DeliveryWaitingOrOnWayToCancelDeliveryGoToIikoFront);
				return;
			}
			// Answering No, or a failed deletion of the printed items, stops the whole cancel
			// before any record field changes.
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
			// Validation is needed only when the record has unsaved edits, because those edits are
			// saved together with the cancel.
			if (orderEditRecord.IsChanged)
			{
				if (!ValidateRecord(orderEditRecord))
				{
					return;
				}
			}
			// Other orders from the same split, excluding this one, are checked. If any of them is
			// still not cancelled, the dialog shows an extra warning; otherwise the message is
			// empty.
			var splitDeliveryCancelMessage = deliveryOrderRepository
				.LoadSplitDeliveryOrders((DeliveryOrder)orderEditRecord.SourceDeliveryOrder)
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
					// From here on the record is rewritten as cancelled: payments are cleared and
					// only printed order lines are kept, since printed ones were dealt with above.
					orderEditRecord.DeliveryStatus = DeliveryStatus.CANCELLED;
					orderEditRecord.DeliveryDisplayStatus = DeliveryOrderDisplayStatus.Cancelled;
					orderEditRecord.DeliveryCancelCause = cancellationReasonModel.DeliveryCancelCause;
					orderEditRecord.DeliveryCancelComment = cancellationReasonModel.DeliveryCancelComment;

					orderEditRecord.PaymentItemRecords.Clear();
					orderEditRecord.ItemRecords.RemoveAll(
						i => i is OrderItemRecordBase && !((OrderItemRecordBase)i).IsPrinted);

					// A terminal changed during editing is put back to the previous one, so the
					// cancel is stored against the terminal the order came from.
					if (orderEditRecord.PreviousDeliveryTerminal != null
					    && !Equals(orderEditRecord.PreviousDeliveryTerminal, orderEditRecord.DeliveryTerminal))
					{
						orderEditRecord.DeliveryTerminal = orderEditRecord.PreviousDeliveryTerminal;
					}

					// Collects non-root guests that no line belongs to any more.
					var emptyGuests = orderEditRecord.ItemRecords.GetAllGuests()
						.Where(guest => !guest.IsRoot
										&& !orderEditRecord.ItemRecords.GetAllItems()
											.Any(itemRecord => itemRecord.Person.Equals(guest))).ToList();

					// When every counted person is empty, the first one is taken off the list so
					// the order keeps one guest. For example, with 2 persons both empty, only the
					// second is removed.
					if (emptyGuests.Count > 0 && orderEditRecord.ItemRecords.CountPersons == emptyGuests.Count)
					{
						emptyGuests.RemoveAt(0);
					}

					orderEditRecord.ItemRecords.RemoveAll(item => item is PersonRecord guest && emptyGuests.Contains(guest));

					// создаем или обновляем заказ
					var order = CreateOrUpdateEntity(orderEditRecord);
					// The cancel time comes from the record's own clock provider, not from the
					// machine's local time.
					order.CancelTime = orderEditRecord.DateTimeProvider.Now.DateTime;

					// The repository result, success or failure, is handed to
					// ProcessDeliveryOrdersSaveResult together with the record and control.
					var saveResult = deliveryOrderRepository.CancelDelivery(order, null);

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
			// A normal order opens its drafts list, while a draft opens the delivery it was made
			// from; both go through the tab manager.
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

		/// <summary>
		/// Returns false only when the operator declines. Once confirmed it returns true, even if
		/// the repository returns no draft list.
		/// </summary>
		public bool DeleteDraft(DeliveryOrderEditRecord deliveryOrder)
		{
			var dialogResult = GuiUtil.ShowYesNoMessageBox(MainFormInstance.MainForm, Properties.Resources.DeleteDraftConfirmation);

			if (dialogResult != DialogResult.Yes)
			{
				return false;
			}

			// For a draft record, this is the id of the delivery the draft belongs to, so drafts
			// are always deleted by their parent delivery's id.
			var sourceDeliveryOrderId = !deliveryOrder.IsDraft
				? deliveryOrder.DeliveryId
				: ((DeliveryOrderDraft)deliveryOrder.SourceDeliveryOrder).DeliveryOrder.Id;

			var updatedDrafts = deliveryOrderRepository.DeleteDeliveryOrderDraft(sourceDeliveryOrderId);

			// The conflict flag is cleared on this record whatever the repository returned.
			deliveryOrder.HasConflict = false;

			if (updatedDrafts != null)
			{
				foreach (var draft in updatedDrafts)
				{
					// Each returned draft's ToString() is used as a tab id, and any tab open under
					// it is closed.
					var anotherTabDeliveryOrderId = draft.ToString();
					TabManager.INSTANCE.DeleteTabIfExists(anotherTabDeliveryOrderId);
				}

				// The parent delivery's tab, if open, also has its conflict flag and panel
				// cleared. The lookup result is cast to the edit control type.
				var campaignEditControl = (DeliveryOrderEditControl)TabManager
					.INSTANCE
					.GetControlById(sourceDeliveryOrderId.ToString());

				if (campaignEditControl != null)
				{
					campaignEditControl.EditDelivery.HasConflict = false;
					campaignEditControl.HideConflictPanel();
				}

				// The grid is refreshed only when the repository returned a draft list.
				UpdateDeliveriesGrid(sourceDeliveryOrderId, false);
			}

			return true;
		}

		/// <summary>
		/// A record that cannot be edited closes at once; only editable records go through the base
		/// class check.
		/// </summary>
		public override bool CheckForClose(DeliveryOrderEditRecord editRecord)
		{
			if (!editRecord.CanEdit)
			{
				return true;
			}

			return base.CheckForClose(editRecord);
		}

		/// <summary>
		/// Used for orders already sent. The Disposable puts EditingStep back to Editing when the
		/// block ends, including when SaveData throws.
		/// </summary>
		private void SaveWithoutValidation(DeliveryOrderEditRecord record, DeliveryOrderEditControl control)
		{
			using (Disposable.Create(() => { record.EditingStep = DeliveryEditingStep.Editing; }))
			{
				var result = SaveData(record);
				ProcessDeliveryOrdersSaveResult(record, result, control);
			}
		}

		/// <summary>
		/// Each confirmation answered Yes is remembered on the record (ConfirmSaveProblemDelivery,
		/// ConfirmSaveTerminalTimeZoneNotFound, CustomerRecommendedDiscountOfferMessageShown), so a
		/// second save does not ask again.
		/// </summary>
		public void Save(DeliveryOrderEditRecord record, DeliveryOrderEditControl control)
		{
			if (!CheckBraratroCard5PaymentsMaxLimit(record))
			{
				return;
			}

			// Once an order has been sent, only the card payment limit is checked before it is
			// saved without validation.
			if (!record.NotSentYet)
			{
				SaveWithoutValidation(record, control);
				return;
			}

			// Applies only to a new order with no terminal, and only when the setting allows
			// saving without one. Answering No assigns a terminal by address and ends this save;
			// Cancel ends it; any other answer saves without a terminal.
			if (DeliveryBrarovoProperties.Instance.IsEnableToSaveDeliveryWithoutTerminal
			    && record.IsNotSavedDeliveryOrder
			    && record.DeliveryTerminal == null)
			{
				var saveDeliveryWithoutTerminalDialogResult = GetSaveDeliveryWithoutTerminalDialogResult(
					record.CanAssignDeliveryTerminalAutomatically);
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

			// Asked only for an order already saved that is marked as a problem.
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

			// The card number is looked up for a recommended discount. The offer is shown once per
			// record: the shown flag is set whether the operator accepts or not.
			var discountCardOfRecommendedDiscountType = ServiceFactory
				.Instance
				.DiscountsService
				.TryFindDiscountCard(record.CustomerCardNumber);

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

			// Stop-list balances are computed before validation, so the checks below can use them.
			CalculateTotalStopListBalances(record);

			record.EditingStep = DeliveryEditingStep.PreValidation;
			long? defaultTerminalDeliveryDurationInMinutes = null;
			string deliveryConfirmationMessage;
			// Every return inside this block restores EditingStep to Editing; after the block it
			// is set to Validation for the save itself.
			using (Disposable.Create(() => { record.EditingStep = DeliveryEditingStep.Editing; }))
			{
				// CustomValidation runs only when the record's own validation passed, so only one
				// error message is shown.
				if (!ValidateRecord(record) || !CustomValidation(record))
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
					// The prediction check has three outcomes. Null discards changes and closes
					// the tab, then also falls through the next check and returns. False just
					// returns. True continues the save.
					var isCorrectDeliveryDelayPrediction = CheckDeliveryDelayPrediction(record, checkResult);
					if (isCorrectDeliveryDelayPrediction == null)
					{ // Закрываем окно без сохранения
						record.CancelChanging();
						CloseDeliveryTab(record);
					}
					if (isCorrectDeliveryDelayPrediction != true)
					{
						return; // мы не можем отправить доставку, если неправильно предсказано время доставки
					}
					// The restriction item goes to the auto-addition step. The default duration is
					// stored on the record only after the block, so it is applied only when every
					// check passed.
					deliveryDelayPredictionRestriction = checkResult.RestrictionItem;
					defaultTerminalDeliveryDurationInMinutes = checkResult.DefaultTerminalDeliveryDurationInMinutes;
				}

				if (HandleAutoAdditionAndDeliveryCost(record, deliveryDelayPredictionRestriction, control))
				{
					// если обновляем подтверждения после отправки доставки в кухню,
					// то нам нет смысла сохранять док-то, но его обязательно нужно обновить
					return;
				}

				// The confirmation message is kept and shown only after a successful save.
				deliveryConfirmationMessage = UpdateConfirmation(record, control);
			}

			record.DefaultTerminalDeliveryDurationInMinutes = defaultTerminalDeliveryDurationInMinutes;
			record.EditingStep = DeliveryEditingStep.Validation;

			// The order is saved in place when either terminal is unknown or the terminal did not
			// change; otherwise it is moved.
			if (record.DeliveryTerminal == null || record.SourceDeliveryOrder?.DeliveryTerminal == null ||
				record.DeliveryTerminal.Equals(record.SourceDeliveryOrder.DeliveryTerminal))
			{
				//не надо двигать
				using (Disposable.Create(() => { record.EditingStep = DeliveryEditingStep.Editing; }))
				{
					var result = Save(record);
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

		/// <summary>
		/// Moves the order to the record's new terminal. The stored order is loaded and cancelled
		/// with the move cause, and its printed lines are deleted with an operator-chosen method.
		/// MoveData then saves it together with the record.
		/// </summary>
		public void Move(DeliveryOrderEditRecord record, DeliveryOrderEditControl control, string deliveryConfirmationMessage)
		{
			var deliveryOrderForMove = deliveryOrderRepository.Load(record.DeliveryId);
			if (deliveryOrderForMove == null)
			{
				GuiUtil.ShowErrorMessage(MainFormInstance.MainForm,
					Properties.Resources.CannotLoadDelivery);
				return;
			}

			// Printed lines already deleted in the editor carry that deletion into the stored
			// order by id, so they are not counted again as printed lines below.
			foreach (var item in record.ItemRecords.GetAllItemsWithChildren().Where(i => i.IsDeleted && i.IsPrinted))
			{
				var doi = deliveryOrderForMove.Items.FirstOrDefault(i => i.Id == item.Id);
				if (doi != null)
				{
					doi.Deleted = true;
					doi.DeletionMethod = item.DeletionMethod;
				}
			}

			// A line counts as printed when it is not deleted and its kitchen status is anything
			// other than NONE.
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

				// Deleting printed lines needs CAN_DELETE_PRINTED; without it the move stops with
				// a message naming that permission.
				if (!Permission.CAN_DELETE_PRINTED.IsAllowedForCurrentUser)
				{
					GuiUtil.ShowInfoMessage(
						MainFormInstance.MainForm,
						string.Format(Properties.Resources.CurrentUserCannotDeleteCurtainOrderItemsFormat,
							Permission.CAN_DELETE_PRINTED.LocalName));
					return;
				}

				// The form gets the joined names cut to MaxLenghtProductNames, whether any printed
				// line has a live modifier, and the stored terminal. A null result means the
				// operator backed out.
				var deletionMethod = ShowDeletionMethodForm(string.Join(", ", printedItems.Select(itemRecord =>
					itemRecord.Product.NameLocal)).TrimWithEllipsis(MaxLenghtProductNames), printedItems.Any(i =>
						i.Modifiers.Any(im => !im.Deleted)), deliveryOrderForMove.DeliveryTerminal);

				if (deletionMethod == null)
				{
					return;
				}

				// Every printed line and each of its modifiers not yet deleted are marked deleted
				// with the same chosen method.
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

			deliveryOrderForMove.DeliveryStatus = DeliveryStatus.CANCELLED;
			// The cancel time comes from the clock of the stored order's own terminal, the one
			// being left.
			deliveryOrderForMove.CancelTime = deliveryOrderForMove.DeliveryTerminal.GetDateTimeProvider().DateTimeProvider.Now.DateTime;
			deliveryOrderForMove.DeliveryCancelCause = EntityManager.INSTANCE.Get<DeliveryCancelCause>(PredefinedGuids.DELIVERY_CANCEL_CAUSE_MOVE.Id);
			// Courier assignment and external courier data are reset, so nothing from the old
			// terminal stays with the cancelled order.
			deliveryOrderForMove.Courier = null;
			deliveryOrderForMove.EcsData = new DeliveryExternalCourierServiceData();
			deliveryOrderForMove.IsCourierSelectedManually = false;

			if (record.DeliveryTerminal == null)
			{
				throw new ArgumentNullException(nameof(record.DeliveryTerminal));
			}

			var message = string.Format(Properties.Resources.MoveDeliveryToNewTerminalFormat, record.DeliveryTerminal.DisplayName);
			deliveryOrderForMove.DeliveryCancelComment = message;

			// The move message is the cancel comment and is also added to the order comment, after
			// a space when a comment already exists.
			deliveryOrderForMove.Comment = deliveryOrderForMove.Comment.IsNullOrEmpty() ? message : deliveryOrderForMove.Comment + " " + message;

			using (Disposable.Create(() => { record.EditingStep = DeliveryEditingStep.Editing; }))
			{
				// MoveData gets both the edited record and the cancelled stored order; the
				// confirmation is shown only when it succeeds.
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
			/// <summary>
		/// Sets the price of an item and of every line under it (modifiers, compound components,
		/// combo dishes) from the price list of the order's terminal and date. Lines whose price
		/// is fixed (<see cref="OrderItemRecordBase.PricePredefined"/>) and printed lines keep
		/// theirs.
		/// </summary>
		public void UpdateRecordPriceWithChildren(DeliveryOrderEditRecord record, OrderItemRecordBase item)
		{
			if (record == null)
				throw new ArgumentNullException(nameof(record));
			if (item == null)
				throw new ArgumentNullException(nameof(item));

			// Compound and combo lines carry no price of their own: only their parts are priced.
			foreach (var line in item.GetItemWithAllChildren()
				.Where(i => (i is OrderItemRecord || i is OrderItemModifierRecord)
				            && i.Product != null && !i.PricePredefined && !i.IsPrinted && !i.IsDeleted)
				.ToList())
			{
				// Modifier lines are priced as modifiers, so the price list can give them a
				// different price from ordinary order items.
				line.Price = GetPrice(line, record, line is OrderItemModifierRecord);
			}
			(item as OrderItemParentProductRecord)?.UpdateModifiersSum();
		}

		/// <summary>
		/// Price-list price of a line for the order's terminal and delivery date; 0 for a line
		/// without a product.
		/// </summary>
		public decimal GetPrice(OrderItemRecordBase item, DeliveryOrderEditRecord record, bool isModifier)
		{
			if (item == null)
				throw new ArgumentNullException(nameof(item));
			// The price depends on the product, the record (its terminal and date), the line's
			// size and the modifier flag.
			return item.Product == null ? 0m : priceListsRepository.GetPrice(item.Product, record, item.Size, isModifier);
		}

		/// <summary>
		/// Prices every line of a freshly opened order that has no fixed price, then recalculates
		/// the sums.
		/// </summary>
		public void InitializePrices(DeliveryOrderEditRecord record)
		{
			if (record == null)
				throw new ArgumentNullException(nameof(record));

			// Empty parent lines are skipped. The list is copied first, so the loop is not
			// affected by changes to the item collection while pricing.
			foreach (var item in record.ItemRecords.OfType<OrderItemParentProductRecord>().Where(i => !i.IsEmpty).ToList())
			{
				UpdateRecordPriceWithChildren(record, item);
			}
			record.RecalculateSums(true);
		}

		/// <summary>
		/// After the terminal (and so its price list) changed: the unprinted lines take the prices
		/// of the new price list, the stop-list marks follow the new terminal and the sums are
		/// recalculated.
		/// </summary>
		public void UpdatePrices(DeliveryOrderEditRecord record)
		{
			if (record == null)
				throw new ArgumentNullException(nameof(record));

			// Only unprinted, undeleted, non-empty parent lines are repriced; printed lines keep
			// the price they were sent with.
			foreach (var item in record.ItemRecords.OfType<OrderItemParentProductRecord>()
				.Where(i => !i.IsEmpty && !i.IsPrinted && !i.IsDeleted).ToList())
			{
				// Runs before the pricing pass, which skips lines whose PricePredefined is set.
				item.UpdatePredefinedPrice(record);
				UpdateRecordPriceWithChildren(record, item);
			}
			// Stop-list marks follow the new terminal after pricing; the sums are recalculated
			// last so they see both.
			UpdateItemRecordsStopListStatus(record.ItemRecords, record.DeliveryTerminal);
			record.RecalculateSums(true);
		}

		/// <summary>
		/// Takes the delivery duration and, when the time must move, moves the delivery time to
		/// now plus that duration on the terminal's clock: always when <paramref name="force"/>,
		/// otherwise when the duration changed and the operator did not choose the time or chose
		/// one earlier than that (a time already counted from this duration stays).
		/// Returns true when the delivery time moved.
		/// </summary>
		public bool UpdateDeliveryDateTime(DeliveryOrderEditRecord record, long deliveryDurationInMinutes, bool force, bool showMessage = true)
		{
			if (record == null)
				throw new ArgumentNullException(nameof(record));

			// The new duration is stored even when nothing moves and even when the record has no
			// clock.
			var durationChanged = record.DeliveryDurationInMinutes != deliveryDurationInMinutes;
			record.DeliveryDurationInMinutes = deliveryDurationInMinutes;
			// Without a terminal there is no clock to count from.
			if (record.DateTimeProvider == null)
				return false;

			var earliest = record.DateTimeProvider.Now.AddMinutes(deliveryDurationInMinutes);
			// Whole minutes, so a save a few seconds later does not move the time again.
			earliest = earliest.AddTicks(-(earliest.Ticks % TimeSpan.TicksPerMinute));
			var current = record.DeliveryDateTime;
			// With force, any difference moves the time. Otherwise the duration must have changed.
			// A time the operator chose moves only when it is earlier than the new earliest time:
			// 13:00 stays, 12:20 becomes 12:33. A time the system chose moves on any difference.
			var mustMove = force ? current != earliest
				: durationChanged && (record.IsDeliveryDateSetByUser ? current < earliest : current != earliest);
			if (!mustMove)
				return false;

			record.DeliveryDateTime = earliest;
			if (showMessage)
			{
				GuiUtil.ShowInfoMessage(MainFormInstance.MainForm, Properties.Resources.DeliveryTimeWasChangedAccordingToSettings);
			}
			return true;
		}

		/// <summary>
		/// Checks the history or preferred dishes of the customer against the order's terminal,
		/// menu and delivery date, and reads their stop-list balances.
		/// </summary>
		public void ValidateProductList(DeliveryOrderEditRecord editRecord, IHistoryItemsModel model)
		{
			if (editRecord == null)
				throw new ArgumentNullException(nameof(editRecord));
			// A missing model is ignored, while a missing record throws.
			if (model == null)
				return;

			// Dishes are checked against the terminal and delivery date first; stop-list balances
			// are then read for the same terminal.
			DeliveryPreferredHistoryService.ValidateDishes(model, editRecord.DeliveryTerminal, editRecord.GetDeliveryDateTime());
			UpdateStopListOfItemsModel(model, editRecord.DeliveryTerminal);
		}

		/// <summary>
		/// Adds a copy of a compound dish (two halves and their modifiers) from the history to the
		/// guest whose empty line takes new products. Excluded dishes are skipped.
		/// </summary>
		private void CopyCompoundOrderItemToDelivery(IHistoryItemCompound historyItem, DeliveryOrderEditRecord editRecord)
		{
			if (historyItem.Excluded)
				return;

			// The dish goes to the guest of the current empty line, or else to the last non-root
			// guest. Enumerable.Last throws when there is no such guest.
			var person = editRecord.ItemRecords.GetCurrentEmptyRecord()?.Person
			             ?? editRecord.ItemRecords.GetAllGuests().Last(p => !p.IsRoot);
			var lines = historyItem.CreateCompound(person).ToList();
			// CreateCompound must yield exactly one compound record; Single throws otherwise.
			var compound = lines.OfType<CompoundOrderItemRecord>().Single();
			// When the order is not split between persons, the compound hangs under the root
			// record instead of the guest.
			if (!editRecord.SplitBetweenPersons)
			{
				compound.ParentId = editRecord.ItemRecords.RootRecord.Id;
			}

			var position = editRecord.ItemRecords.PositionToInsertOrderItem(person);
			// The bulk wrapper groups the insert and the following adds into one update of the
			// item collection.
			using (editRecord.ItemRecords.GetBulkWrapper())
			{
				// The compound goes where the guest's lines end; its parts follow it.
				if (position == -1)
					editRecord.ItemRecords.Add(compound);
				else
					editRecord.ItemRecords.Insert(position, compound);
				// The parts are added in the order CreateCompound returned them.
				foreach (var line in lines.Where(l => !ReferenceEquals(l, compound)))
				{
					editRecord.ItemRecords.Add(line);
				}
			}
			// The fixed-price state is updated before the pricing pass, which skips fixed-price
			// lines.
			compound.UpdatePredefinedPrice(editRecord);
			UpdateRecordPriceWithChildren(editRecord, compound);
		}

		/// <summary>
		/// Before the order is confirmed, runs the terminal restriction check (when the order has
		/// what it needs: a terminal and, for a courier order, a street and house) and takes the
		/// duration it returns. A refusal is reported and leaves the order as it is.
		/// </summary>
		private void CheckDeliveryTerminalRestrictionsAndApplyChanges(DeliveryOrderEditRecord editRecord, DeliveryOrderEditControl control, bool showInformation)
		{
			if (!CanCheckDeliveryTerminalRestrictions(editRecord))
				return;

			// The check is run with the terminal's default duration for this record.
			var checkingResult = CheckDeliveryTerminalRestrictionsInternal(editRecord, GetTerminalDeliveryDuration(editRecord));
			if (!checkingResult.Allow)
			{
				// The refusal is shown only on request; when no control is given, the main form is
				// the parent.
				if (showInformation)
					GuiUtil.ShowInfoMessage((Control)control ?? MainFormInstance.MainForm, checkingResult.Error);
				return;
			}
			// The duration is replaced only when the check returned one; otherwise the record
			// keeps its own.
			if (checkingResult.DeliveryDurationInMinutes.HasValue)
				editRecord.DeliveryDurationInMinutes = checkingResult.DeliveryDurationInMinutes.Value;
		}

		/// <summary>
		/// The checks a save makes beyond the record's own: every line that is not deleted (its
		/// amount, its product in the menu and the stop list) and every payment. Their first error
		/// or warning is shown and stops the save, as the record's own do.
		/// </summary>
		private bool CustomValidation(DeliveryOrderEditRecord record)
		{
			// Lines are checked first; payments that are not empty are checked only when the lines
			// have no error, so at most one error is shown.
			var error = record.ItemRecords.GetAllNotDeletedItemsWithChildren().ValidateRecords();
			if (!error.HasError())
				error = record.PaymentItemRecords.GetNotEmpty().ValidateRecords();
			if (!error.HasError())
				return true;

			GuiUtil.ShowErrorMessage(MainFormInstance.MainForm, error.ErrorText);
			return false;
		}
	}
}
