/*
 * Keeps a list of delivery order records in step with the delivery orders held in a repository,
 * and handles the add, edit and force-close actions on that list. It supplies entities to the base
 * cached list controller through GetAllEntities and TryGetEntityById, and refreshes records in
 * UpdateRecord. ShouldFullUpdate chooses between rebuilding every column and refreshing only the
 * status, exchange problem and error text. Exchange problems are read from the exchange state
 * repository, so that repository's data shapes each refresh. The add, edit and force-close actions
 * show dialogs, refresh customers and exchange state, and then open tabs or call the delivery
 * service.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Brarovo.Common;
using Brarovo.Common.Extensions;
using Brarovo.Data;
using Brarovo.Framework.Common;
using Brarovo.Framework.UI.Common;
using System.Drawing;
using Brarovo.Plugin.Delivery.Configuration;
using Brarovo.Plugin.Delivery.Delivery;
using Brarovo.Plugin.Delivery.Delivery.DeliveryEditor.Products;
using Brarovo.Plugin.Delivery.DeliveryTerminals;
using Brarovo.Plugin.Delivery.Properties;
using Brarovo.UI.BrdCustomers;
using Brarovo.UI.Common;
using Brarovo.UI.Common.Controllers;
using Brarovo.UI.Common.Helpers;
using Brarovo.UI.Common.Repository;

namespace Brarovo.Plugin.Delivery
{
	/// <summary>
	/// List controller whose entities are DeliveryOrder and whose rows are DeliveryOrderListRecord.
	/// </summary>
	internal class DeliveryController : CachedEntityListController<DeliveryOrder, DeliveryOrderListRecord>
	{
		/// <summary>
		/// Source of the orders, of the draft lookups and of the per-order conflict flags.
		/// </summary>
		private readonly DeliveryOrderRepository deliveryOrderRepository;
		/// <summary>
		/// Holds exchange state per delivery terminal, which UpdateExchangeProblem reads.
		/// </summary>
		private readonly DeliveryExchangeStateRepository deliveryExchangeStateRepository;

		public DeliveryController(DeliveryOrderRepository repository, DeliveryExchangeStateRepository exchangeStateRepository)
		{
			deliveryExchangeStateRepository = exchangeStateRepository;
			deliveryOrderRepository = repository;
		}

		/// <summary>
		/// Exposes the repository's values directly, without copying them.
		/// </summary>
		protected override IReadOnlyCollection<DeliveryOrder> GetAllEntities()
		{
			return deliveryOrderRepository.Data.Values;
		}

		/// <summary>
		/// Looks the id up in the same collection that GetAllEntities exposes.
		/// </summary>
		protected override DeliveryOrder TryGetEntityById(Guid id)
		{
			return deliveryOrderRepository.Data.GetOrDefault(id);
		}

		public bool Update(DateTime from, DateTime to)
		{
			// Because of the short-circuit &&, orders are not reloaded for the from–to range when
			// the exchange state update returns false, and the result is then false.
			return deliveryExchangeStateRepository.Update(false) && deliveryOrderRepository.Update(from, to).Success;
		}

		private void UpdateAdditionalRepositories()
		{
			// Called before an editor tab opens; the boolean from the exchange state update is
			// discarded here.
			BrdCommonEntitiesManager.Instance.UpdateCustomers();
			deliveryExchangeStateRepository.Update(false);
		}

		public void AddDeliveryOrder()
		{
			// The Ignore button, which creates an order without a customer, is offered only when
			// the setting allows it.
			var buttons = DeliveryBrarovoProperties.Instance.IsEnableToCreateDeliveryWithoutCustomer
							  ? new[] { DialogResult.Yes, DialogResult.No, DialogResult.Ignore, DialogResult.Cancel }
							  : new[] { DialogResult.Yes, DialogResult.No, DialogResult.Cancel };
			// The dictionary supplies custom captions for Yes, No and Ignore; Cancel keeps its
			// default caption.
			var messageBoxResult =
				GuiUtil.ShowMessageBox(MainFormInstance.MainForm, Resources.DeliveryCreateOnNewCustomerConfirmationQuestion,
									   Resources.Delivery, buttons, MessageBoxIcon.Question, DialogResult.No,
									   DialogResult.Cancel,
									   new Dictionary<DialogResult, string>
									   {
										   { DialogResult.Yes, Resources.DeliveryCreateOnNewCustomer },
										   { DialogResult.No, Resources.DeliveryGoToCustomersScreen },
										   { DialogResult.Ignore, Resources.DeliveryCreateWithoutCustomer }
									   });
			// Cancel, or any result not listed, does nothing.
			switch (messageBoxResult)
			{
				case DialogResult.Yes:
					UpdateAdditionalRepositories();
					DeliveryOrderTabManager.Instance.AddNewDeliveryOrder(isAnonymousGuest: false);
					break;
				case DialogResult.Ignore:
					UpdateAdditionalRepositories();
					DeliveryOrderTabManager.Instance.AddNewDeliveryOrder(isAnonymousGuest: true);
					break;
				case DialogResult.No:
					// No opens the customers screen instead of an order editor.
					TabManager.INSTANCE.AddOrSelectPage(BrdCustomersTabPage.CreateDeliveryUsersTabPage());
					break;
			}
		}

		public void EditDeliveryOrder(DeliveryOrderListRecord record)
		{
			UpdateAdditionalRepositories();
			DeliveryOrderTabManager.Instance.EditDeliveryOrder(record.Id);
		}

		public bool ForceCloseDeliveries(IEnumerable<DeliveryOrderListRecord> records)
		{
			List<DeliveryOrderListRecord> canBeClosedDeliveriesRecords, cancelledOrClosedDeliveries;
			// The predicate is false only for a record that is Cancelled or Closed and also
			// ForceClosed; for example, a Closed record with ForceClosed false stays eligible.
			records.Split(d => !(d.DeliveryStatus.In(DeliveryOrderDisplayStatus.Cancelled, DeliveryOrderDisplayStatus.Closed) && d.ForceClosed), out canBeClosedDeliveriesRecords, out cancelledOrClosedDeliveries);

			// If any selected record is already force-closed, nothing is closed and the user is
			// shown their numbers.
			if (cancelledOrClosedDeliveries.Any())
			{
				var message = string.Format(Resources.DeliveriesClosedOrCanceledFormat, String.Join(", ", cancelledOrClosedDeliveries.Select(d => d.DeliveryNumberWrapper)));
				GuiUtil.ShowInfoMessage(MainFormInstance.MainForm, message);
				return false;
			}

			var canBeClosedDeliveriesIds = canBeClosedDeliveriesRecords.Select(d => d.Id).ToList();
			// Draft ids are also checked, so an editor tab opened under a draft's id blocks the
			// close as well.
			var editedDeliveriesIdsFromRepo = deliveryOrderRepository.GetDeliveryOrdersDrafts(canBeClosedDeliveriesIds).Select(d => d.Id);

			// Tabs are keyed by the id's string form, and any open match aborts the whole
			// operation.
			if ((canBeClosedDeliveriesIds.Concat(editedDeliveriesIdsFromRepo)).Where(deliveryId => TabManager.INSTANCE.ContainsTab(deliveryId.ToString())).ToList().Any())
			{
				GuiUtil.ShowInfoMessage(MainFormInstance.MainForm, Resources.BeforeCloseDeliveriesPlsCloseDeliveryTab);
				return false;
			}
			// Confirmation is asked only when something is eligible; with no eligible records, an
			// empty list goes straight to the service.
			if (canBeClosedDeliveriesRecords.Any() && GuiUtil.ShowYesNoMessageBox(MainFormInstance.MainForm, Resources.CloseNDeliveriesQuestion) != DialogResult.Yes)
			{
				return false;
			}

			// The lazy projection is materialised by ToList on the next line, before the service
			// is called.
			var deliveriesForForceClose = canBeClosedDeliveriesRecords.Select(record => deliveryOrderRepository.Data[record.Id]);
			var service = DeliveryServiceClientFactory.DeliveryOrdersService.ForceCloseDeliveries(deliveriesForForceClose.ToList());
			var asyncCallHelper = new AsyncCallHelper<DeliveryOrderSaveResult>(MainFormInstance.MainForm);
			return asyncCallHelper.Call(service);
		}

		/// <summary>
		/// Status and exchange problem are recomputed on every pass because they depend on the
		/// current time and on exchange state. The order matters: UpdateExchangeProblem reads the
		/// status that UpdateStatus sets, and UpdateError reads the exchange problem flag.
		/// </summary>
		protected override void UpdateRecord(DeliveryOrderListRecord updatedListRecord, DeliveryOrder delivery)
		{
			if (ShouldFullUpdate(updatedListRecord, delivery))
			{
				FullUpdate(updatedListRecord, delivery);
				return;
			}
			UpdateStatus(updatedListRecord, delivery);
			UpdateExchangeProblem(updatedListRecord, delivery);
			UpdateError(updatedListRecord);
		}

		private static void UpdateStatus(DeliveryOrderListRecord updatedRecord, DeliveryOrder delivery)
		{
			// IsOverdue and the description are both derived from the status assigned here.
			updatedRecord.DeliveryStatus = DeliveryOrderDisplayStatus.GetDeliveryOrderDisplayStatus(delivery);
			updatedRecord.IsOverdue = updatedRecord.DeliveryStatus.CalculateIsOverdue(delivery);
			updatedRecord.DeliveryStatusFullDescription = GetDeliveryStatusDescription(updatedRecord.DeliveryStatus, delivery);
		}

		/// <summary>
		/// Cancelled appends the cancel cause. OnWay shows the time left until DeliveryDate,
		/// measured by the terminal's clock. Delivered projects a return time by adding the trip
		/// duration once more: sent 12:00 and delivered 12:30 give 30 minutes and a projected
		/// 13:00, which shows 0:20 at 12:40.
		/// </summary>
		private static string GetDeliveryStatusDescription(DeliveryOrderDisplayStatus status, DeliveryOrder delivery)
		{
			if (status == DeliveryOrderDisplayStatus.Cancelled)
			{
				return string.Format("{0} ({1})", status.Name, delivery.DeliveryCancelCause.NameLocal);
			}
			if (status == DeliveryOrderDisplayStatus.OnWay)
			{
				var diff = delivery.DeliveryDate.Subtract(delivery.DeliveryTerminal.GetDateTimeProvider().DateTimeProvider.Now.DateTime);
				return CreateTimeStatus(status, diff);
			}
			if (status == DeliveryOrderDisplayStatus.Delivered)
			{
				var diffMade = delivery.ActualTime.GetValueOrFakeDefault().Subtract(delivery.SendTime.GetValueOrFakeDefault());
				var deliverDate=delivery.ActualTime.GetValueOrFakeDefault().Add(diffMade);
				var diff = deliverDate.Subtract(delivery.DeliveryTerminal.GetDateTimeProvider().DateTimeProvider.Now.DateTime);
				return CreateTimeStatus(status, diff);
			}
			return status.Name;
		}

		private static string CreateTimeStatus(DeliveryOrderDisplayStatus status, TimeSpan diff)
		{
			// The sign is written separately because the hours and minutes are each made absolute.
			// For -0:10, TotalHours is -0.17, the (int) cast gives 0 and Minutes gives -10, so the
			// text is "-0:10". For -1h25m it is "-1:25". The cast truncates hours toward zero.
			return string.Format(diff >= TimeSpan.Zero ? "{0}  {1}:{2:D2}" : "{0}  -{1}:{2:D2}", status.Name, Math.Abs((int)diff.TotalHours),
						  Math.Abs(diff.Minutes));
		}

		private bool ShouldFullUpdate(DeliveryOrderListRecord record, DeliveryOrder entity)
		{
			// Conflict state lives in the repository rather than on the entity, so a change in it
			// alone also forces a full rebuild.
			return base.ShouldUpdateRecord(record, entity) || record.HasConflict != deliveryOrderRepository.IsConflictedDelivery(entity.Id);
		}

		/// <summary>
		/// Rebuilds every column of the record from the order.
		/// </summary>
		private void FullUpdate(DeliveryOrderListRecord updatedRecord, DeliveryOrder delivery)
		{
			updatedRecord.Id = delivery.Id;
			updatedRecord.Revision = delivery.Revision;
			updatedRecord.Email = delivery.EmailAddress;
			updatedRecord.CardNumber = delivery.Customer?.CardNumber;
			updatedRecord.OrderType = delivery.OrderType;
			// Address columns are filled only for courier delivery; for other types they are set
			// to null, so an address from an earlier type does not linger.
			if (delivery.OrderType.OrderServiceType == OrderServiceType.DELIVERY_BY_COURIER)
			{
				updatedRecord.Line1 = delivery.Address.GetOrCalculateLine1();
				updatedRecord.Line2 = delivery.Address.CalculateLine2();
				updatedRecord.Address = delivery.Address.AsString();
				updatedRecord.AddressAdditionalInfo = delivery.Address.AdditionalInfo;
				updatedRecord.Flat = delivery.Address.Flat;
				updatedRecord.Building = delivery.Address.Building;
				updatedRecord.House = delivery.Address.House;
				updatedRecord.City = delivery.Address.Street.City;
				updatedRecord.Entrance = delivery.Address.Entrance;
				updatedRecord.Floor = delivery.Address.Floor;
				updatedRecord.Doorphone = delivery.Address.Doorphone;
				updatedRecord.Street = delivery.Address.Street;
				updatedRecord.Region = delivery.Address.Region;
			}
			else
			{
				updatedRecord.Line2 = updatedRecord.Line1 = updatedRecord.Address = updatedRecord.AddressAdditionalInfo = updatedRecord.Flat = updatedRecord.Building = updatedRecord.House = updatedRecord.Entrance = updatedRecord.Floor = updatedRecord.Doorphone = null;
				updatedRecord.Street = null;
				updatedRecord.Region = null;
			}
			var customer = delivery.Customer;
			// Each notification flag is false when the order has no customer.
			updatedRecord.CustomerReceivesOrderStatusNotifications = customer != null && customer.ReceivesOrderStatusNotifications;
			updatedRecord.CustomerReceivesLoyaltySystemNotifications = customer != null && customer.ReceivesLoyaltySystemNotifications;
			updatedRecord.CustomerReceivesPromotionalNotifications = customer != null && customer.ReceivesPromotionalNotifications;
			updatedRecord.PhoneNumber = delivery.PhoneNumber;
			updatedRecord.CustomerSurName = delivery.Customer?.Surname;
			// Falls back to the order's own CustomerName when there is no customer or its name is
			// null.
			updatedRecord.CustomerName = delivery.Customer?.Name ?? delivery.CustomerName;
			updatedRecord.Comment = delivery.Comment;
			updatedRecord.DeliverySum = delivery.OrderSum;
			updatedRecord.DiscountSum = delivery.TotalDiscountOrIncreaseSum();
			// Runs before HasConflict and HasProblem are set below, while UpdateError is called
			// only after them.
			UpdateStatus(updatedRecord, delivery);
			UpdateExchangeProblem(updatedRecord, delivery);
			updatedRecord.DeliveryDateTime = delivery.DeliveryDate;
			updatedRecord.DeliveryNumber = delivery.DeliveryNumber;
			updatedRecord.DeliveryNumberWrapper = delivery.GetDeliveryNumberWrapper();
			updatedRecord.SourceKey = delivery.SourceKey;
			updatedRecord.MarketingSource = delivery.MarketingSource?.Name;
			updatedRecord.DeliveryTerminal = delivery.DeliveryTerminal;
			updatedRecord.HasConflict = deliveryOrderRepository.IsConflictedDelivery(delivery.Id);
			updatedRecord.HasProblem = delivery.Problem.HasProblem;
			updatedRecord.Problem = delivery.Problem.Problem;
			// An assigned courier wins. Otherwise the ECS description is used only when EcsData,
			// ServiceId and ServiceName are all non-null, and the column is null otherwise.
			if (delivery.Courier != null)
				updatedRecord.Courier = GetCourierDescription(delivery.Courier);
			else
				updatedRecord.Courier = (delivery.EcsData != null) && (delivery.EcsData.ServiceId != null) && (delivery.EcsData.ServiceName != null) ? delivery.EcsData.GetDescription() : null;
			updatedRecord.IsCourierSelectedManually = delivery.IsCourierSelectedManually;
			updatedRecord.DeliveryOperator = delivery.DeliveryOperator;
			// Uses an empty string rather than null when there is no conception.
			updatedRecord.Conception = delivery.Conception != null ? delivery.Conception.NameLocal : "";
			UpdateError(updatedRecord);
			// When there is no cancel cause, the earlier value is left in place.
			if (delivery.DeliveryCancelCause != null)
			{
				updatedRecord.DeliveryCancelCause = delivery.DeliveryCancelCause.NameLocal;
			}
			updatedRecord.DeliveryCancelComment = delivery.DeliveryCancelComment;
			updatedRecord.ProductListStringView = CreateProductListStringView(delivery);
			updatedRecord.Dependents = delivery.GetDependents();
			updatedRecord.HasOpinion = !string.IsNullOrEmpty(delivery.OpinionComment)
							  || delivery.OpinionMarks.Any();

			// Math.Round to two places rounds halves to even, so 4.125 becomes 4.12.
			updatedRecord.AvgMark = delivery.AvgMark.HasValue ? (decimal?)Math.Round(delivery.AvgMark.Value, 2) : null;

			updatedRecord.ForceClosed = delivery.ForceClosed;
			updatedRecord.DateLatestSurvey = delivery.Customer?.DateLatestSurvey;
			// DateTime's default value stands for "no actual time".
			updatedRecord.ActualDeliveryDateTime = delivery.ActualTime ?? default(DateTime);
		}

		/// <summary>
		/// Writes one line per active condition (conflict, problem, exchange problem), or an empty
		/// string when none holds.
		/// </summary>
		private static void UpdateError(DeliveryOrderListRecord record)
		{
			var errorBuilder = new StringBuilder();
			if (record.HasConflict)
			{
				errorBuilder.AppendLine(Resources.SavingError);
			}
			if (record.HasProblem)
			{
				errorBuilder.AppendLine(string.Format(Resources.Problem, record.Problem));
			}
			if (record.HasExchangeProblem)
			{
				errorBuilder.AppendLine(record.ExchangeProblem);
			}
			record.Error = errorBuilder.ToString();
		}

		private static string CreateProductListStringView(DeliveryOrder delivery)
		{
			return String.Join("; ", delivery.Items.Select(DeliveryOrderItemToString).ToArray());
		}

		/// <summary>
		/// Hidden modifiers are dropped, and schema modifiers missing from the item are added with
		/// amount 0. The modifier list follows the product after a non-breaking space.
		/// </summary>
		private static string DeliveryOrderItemToString(DeliveryOrderItem item)
		{
			var productStr = OrderBaseItemToString(item.Product.NameLocal, item.Amount);
			var modifiers = item.Modifiers.Where(mod => !item.Product.IsModifierHidden(mod))
								.Select(mod => new ModifierNameAmount(mod.Product.NameLocal, mod.Amount))
								.ToList();
			modifiers = modifiers.Union(DisplayedModifiersWithZeroAmount(item)).ToList();
			if (modifiers.Count > 0)
			{
				productStr += string.Format("\u00A0({0})", DeliveryOrderItemModifierListToString(modifiers));
			}
			return productStr;
		}

		/// <summary>
		/// Takes the child modifiers in the product's merged group schema that are flagged
		/// HideIfDefaultAmount and absent from the item, and lists them with amount 0.
		/// </summary>
		private static IEnumerable<ModifierNameAmount> DisplayedModifiersWithZeroAmount(DeliveryOrderItem item)
		{
			var modifiersProductsFromItem = item.Modifiers.Select(mod => mod.Product);
			return item.Product.GetMergedGroupModifiersFromSchemaAndAdditions()
				.SelectMany(groupMod => groupMod.ChildBindings)
				.Where(childMod => childMod.HideIfDefaultAmount && !modifiersProductsFromItem.Contains(childMod.Product))
				.Select(childMod => new ModifierNameAmount(childMod.Product.NameLocal, 0));
		}

		private static string DeliveryOrderItemModifierListToString(IEnumerable<ModifierNameAmount> modifiers)
		{
			return String.Join("; ", modifiers.Select(x => OrderBaseItemToString(x.ModifierName, x.Amount)).ToArray());
		}

		private static string OrderBaseItemToString(string name, decimal amount)
		{
			// Non-breaking spaces stop a name from wrapping mid-item. Amount 1 gives "Tea"; amount
			// 2 gives "Green Tea × 2".
			name = name.Replace(' ', '\u00A0');
			return amount == Decimal.One ? name : String.Format("{0}\u00A0×\u00A0{1}", name, amount);
		}

		private static string GetCourierDescription(User courier)
		{
			// Shows the name alone when both phones are empty; otherwise the cell phone is
			// preferred when it is non-null.
			return string.IsNullOrEmpty(courier.Phone) && string.IsNullOrEmpty(courier.CellPhone)
					   ? courier.NameLocal
					   : string.Format(Resources.CourierNamePhone, courier.NameLocal,
									   courier.CellPhone ?? courier.Phone);
		}

		/// <summary>
		/// Orders without a terminal get their own check. Otherwise the record's current
		/// DeliveryStatus is passed along with the terminal's state, so the status must already be
		/// set. HasExchangeProblem is true for any non-empty text.
		/// </summary>
		private void UpdateExchangeProblem(DeliveryOrderListRecord updatedRecord, DeliveryOrder delivery)
		{
			if (delivery.DeliveryTerminal == null)
			{
				updatedRecord.ExchangeProblem =
					DeliveryOrdersExchangeChecker.CheckDeliveryWithoutTerminalProblem(delivery);
			}
			else
			{
				var deliveryTerminalExState =
					deliveryExchangeStateRepository.GetDeliveryTerminalExchangeState(delivery.DeliveryTerminal);
				updatedRecord.ExchangeProblem = DeliveryOrdersExchangeChecker.CheckExchangeProblem(delivery,
					updatedRecord.DeliveryStatus, deliveryTerminalExState);
			}
			updatedRecord.HasExchangeProblem = !string.IsNullOrEmpty(updatedRecord.ExchangeProblem);
		}

		/// <summary>
		/// Always answers true. The choice between a full and a partial refresh happens in
		/// UpdateRecord through ShouldFullUpdate, which calls the base implementation rather than
		/// this override.
		/// </summary>
		protected override bool ShouldUpdateRecord(DeliveryOrderListRecord record, DeliveryOrder entity)
		{
			return true;
		}
	}
}
