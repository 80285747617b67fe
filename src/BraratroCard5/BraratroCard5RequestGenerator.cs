/*
 * Turns a delivery order being edited into request objects for the loyalty card plugin: order
 * updates, payment queries and combo price queries. CreateUpdateOrderRequest builds an Order,
 * whose items come from CreateOrderItem, and a Delivery from the same edit record. The combo
 * requests build item lists without an edit record, so their items carry no combo information.
 * Item sums after discounts come from the shared DiscountsService reached through
 * ServiceFactory.Instance. For an update, order discounts are calculated once and then reused for
 * every item.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Quarimex.Pos.Contracts.Data;
using Quarimex.Pos.Contracts.Data.Deliveries;
using Brarovo.Data;
using Brarovo.Plugin.Delivery.Delivery.DeliveryEditor.OrderRecords;
using Brarovo.Plugin.Delivery.Discounts;
using Brarovo.Plugin.Delivery.Services;
using Address = Quarimex.Pos.Contracts.Data.Deliveries.Address;
using ComboGroupInfo = Quarimex.Pos.Contracts.Data.ComboGroupInfo;
using ComboInformation = Quarimex.Pos.Contracts.Data.OrderItem.ComboItemInformation;
using Order = Quarimex.Pos.Contracts.Data.Order;
using OrderInfo = Quarimex.Pos.Contracts.Data.OrderInfo;
using OrderItem = Quarimex.Pos.Contracts.Data.OrderItem;

namespace Brarovo.Plugin.Delivery.BraratroCard5 {

	/// <summary>
	/// Генератор запросов к плагину BraratroCard5.1.
	/// </summary>
	internal static class BraratroCard5RequestGenerator {
		#region Generate UpdateOrderRequest

		/// <summary>
		/// A null program id list becomes an empty array. A coupon, if set, is sent as a
		/// one-element array, and otherwise as null. Manual conditions are copied into an array.
		/// The mode arguments are fixed: normal cheque generation, discounts on, and no combo
		/// positions flag.
		/// </summary>
		internal static UpdateOrderRequest CreateUpdateOrderRequest(DeliveryOrderEditRecord editRecord,
			Guid[] applicableProgramIds = null) {
			if (editRecord == null) {
				throw new ArgumentNullException("editRecord");
			}

			return new UpdateOrderRequest(CreateOrderInfoInternal(editRecord), CreateDelivery(editRecord),
				applicableProgramIds ?? new Guid[0],
				editRecord.BraratroCard5Coupon != null ? new string[] { editRecord.BraratroCard5Coupon } : null,
				editRecord.AppliedManualConditions.ToArray(),
				ChequeGenerationMode.Normal,
				DiscountsMode.UseDiscounts,
				hasComboPositions: false,
				appliedDynamicDiscounts: null);
		}

		#endregion

		#region Generate GetPaymentsRequest

		/// <summary>
		/// Only the order id and program ids are sent; the order contents are not part of this
		/// request.
		/// </summary>
		internal static GetPaymentsRequest CreateGetPaymentsRequest(DeliveryOrderEditRecord editRecord,
			Guid[] applicableProgramIds = null) {
			if (editRecord == null) {
				throw new ArgumentNullException("editRecord");
			}

			return new GetPaymentsRequest(editRecord.OrderId, applicableProgramIds ?? new Guid[0]);
		}

		#endregion

		#region Generate GetComboProductPriceRequest

		/// <summary>
		/// Only the group's Id is read from comboGroup; the items are converted without an edit
		/// record, as in CreateGetComboPriceRequest.
		/// </summary>
		internal static GetComboProductPriceRequest CreateGetComboProductPriceRequest(Guid comboSourceActionId,
			ComboSpecification.ComboGroup comboGroup, IEnumerable<OrderItemRecordBase> itemWithModifiers,
			IEnumerable<AppliedDiscountItem> appliedDiscounts) {
			return new GetComboProductPriceRequest(comboSourceActionId,
				CreateComboGroupInfo(comboGroup.Id, itemWithModifiers, appliedDiscounts));
		}

		#endregion

		#region Generate GetComboPriceRequest

		/// <summary>
		/// Each dictionary entry becomes one ComboGroupInfo, keyed by combo group id, in the
		/// dictionary's enumeration order.
		/// </summary>
		internal static GetComboPriceRequest CreateGetComboPriceRequest(Guid comboSourceActionId,
			Dictionary<Guid, IEnumerable<OrderItemRecordBase>> comboGroupsContent,
			IEnumerable<AppliedDiscountItem> appliedDiscounts) {
			return new GetComboPriceRequest(comboSourceActionId, comboGroupsContent.Select(cgc =>
				CreateComboGroupInfo(cgc.Key, cgc.Value, appliedDiscounts)).ToArray());
		}

		/// <summary>
		/// Passing null as the edit record makes CreateComboInformation return null, so items
		/// priced here are never linked to a parent combo.
		/// </summary>
		private static ComboGroupInfo CreateComboGroupInfo(Guid comboGroupSourceId,
			IEnumerable<OrderItemRecordBase> itemWithModifiers, IEnumerable<AppliedDiscountItem> appliedDiscounts) {
			return new ComboGroupInfo {
				ComboGroupId = comboGroupSourceId,
				OrderItemWithModifiers = itemWithModifiers.Select(i => CreateOrderItem(i, null, appliedDiscounts)).ToArray()
			};
		}

		#endregion

		#region Internal functions

		private static Order CreateOrderInfoInternal(DeliveryOrderEditRecord editRecord) {
			if (editRecord == null) {
				throw new ArgumentNullException(nameof(editRecord));
			}

			return CreateQuarimexOrder(editRecord);
		}

		private static Order CreateQuarimexOrder(this DeliveryOrderEditRecord editRecord) {
			if (editRecord == null) {
				throw new ArgumentNullException(nameof(editRecord));
			}

			// The discounts are computed once here and then shared by every item, so per-item sums
			// all come from the same snapshot.
			var appliedDiscounts = ServiceFactory.Instance.DiscountsService.CalculateOrderDiscounts(editRecord,
				editRecord.DiscountItems, true).ToList();

			int deliveryNumber;
			// A delivery number that does not parse, such as "A12", leaves Number as 0 instead of
			// failing.
			int.TryParse(editRecord.DeliveryNumber, out deliveryNumber);

			// Only the text after the last colon is kept and then trimmed: "Main: Kitchen" gives
			// "Kitchen", and a name with no colon is kept whole but trimmed.
			string pointOfSaleGroupName = editRecord.DeliveryTerminal == null
				? null
				: editRecord.DeliveryTerminal.Name.Split(':').Last().Trim();

			return new Order(GetOrderItems(editRecord, appliedDiscounts)) {
				Id = editRecord.OrderId,
				Number = deliveryNumber,
				OpenTime = editRecord.CreatedTime,
				PointOfSaleGroupName = pointOfSaleGroupName
			};
		}

		private static OrderItem[] GetOrderItems(DeliveryOrderEditRecord editRecord,
			IEnumerable<AppliedDiscountItem> appliedDiscounts) {
			if (editRecord == null) {
				throw new ArgumentNullException(nameof(editRecord));
			}

			if (appliedDiscounts == null) {
				throw new ArgumentNullException(nameof(appliedDiscounts));
			}

			// Items and their modifiers are flattened into one list, and deleted or empty records
			// are dropped before conversion.
			return editRecord.ItemRecords.GetAllItemsAndModifiers().Where(i => !i.IsDeleted && !i.IsEmpty).
				Select(i => CreateOrderItem(i, editRecord, appliedDiscounts)).ToArray();
		}

		/// <summary>
		/// Returns null unless there is an edit record, the entry is a parent product record, its
		/// parent is a ComboOrderItemRecord, and a combo group id is set. Parents are searched only
		/// among the top-level person records of ItemRecords.
		/// </summary>
		private static Quarimex.Pos.Contracts.Data.OrderItem.ComboItemInformation
			CreateComboInformation(
				OrderItemRecordBase orderEntry, DeliveryOrderEditRecord editRecord) {
			if (editRecord == null)
				return null;

			if (!(orderEntry is OrderItemParentProductRecord))
				return null;

			ComboOrderItemRecord parentCombo;
			Guid? comboGroupId;

			// For a component of a compound item, the parent link and group id are read from the
			// compound item itself, not from the component.
			if (orderEntry is CompoundItemComponentRecord itemComponent) {
				var component = (CompoundOrderItemRecord)itemComponent.CompoundItem;
				parentCombo = editRecord.ItemRecords.OfType<OrderItemPersonRecord>().FirstOrDefault(
					i => i.Id == component.ParentId) as ComboOrderItemRecord;
				comboGroupId = component.ComboGroupId;
			} else {
				parentCombo = editRecord.ItemRecords.OfType<OrderItemPersonRecord>().FirstOrDefault(
					i => i.Id == orderEntry.ParentId) as ComboOrderItemRecord;
				comboGroupId = ((OrderItemParentProductRecord)orderEntry).ComboGroupId;
			}

			if (parentCombo == null || !comboGroupId.HasValue)
				return null;

			return new ComboInformation(parentCombo.Id, parentCombo.SourceId, comboGroupId.Value);
		}

		private static OrderItem CreateOrderItem(OrderItemRecordBase orderEntry, DeliveryOrderEditRecord editRecord,
			IEnumerable<AppliedDiscountItem> appliedDiscounts) {
			if (orderEntry == null) {
				throw new ArgumentNullException(nameof(orderEntry));
			}

			var itemType = OrderItem.OrderItemType.Product;
			var amount = orderEntry.Amount;

			// Modifiers report TotalAmount instead of Amount. They are typed CompoundModifier when
			// attached to a compound item, and Modifier otherwise.
			if (orderEntry is OrderItemModifierRecord modifierEntry) {
				amount = modifierEntry.TotalAmount;
				itemType = modifierEntry.ParentRecord is CompoundOrderItemRecord
					? OrderItem.OrderItemType.CompoundModifier
					: OrderItem.OrderItemType.Modifier;
			} else if (orderEntry is CompoundItemComponentRecord) {
				itemType = OrderItem.OrderItemType.Compound;
			}

			return new OrderItem {
				Id = orderEntry.Id,
				ParentId = orderEntry.ParentId,
				ComboInformation = CreateComboInformation(orderEntry, editRecord),
				Amount = amount,
				ProductCode = orderEntry.Product.Num,
				ProductName = orderEntry.Product.NameLocal,
				ProductCategory = orderEntry.Product.Category == null ? null : orderEntry.Product.Category.NameLocal,
				Comment = orderEntry.Comment,
				Sum = orderEntry.Sum,
				SumAfterDiscount = orderEntry.Sum -
				                   ServiceFactory.Instance.DiscountsService.CalculateTotalDiscountForItem(
					                   appliedDiscounts.Where(d => !d.IsIikoCard51Discount), orderEntry),
				SumAfterAllDiscounts =
					orderEntry.Sum - ServiceFactory.Instance.DiscountsService.CalculateTotalDiscountForItem(
						appliedDiscounts, orderEntry),
				Size = orderEntry.Size != null ? orderEntry.Size.NameLocal : string.Empty,
				ItemType = itemType
			};
		}

		private static Quarimex.Pos.Contracts.Data.Deliveries.Delivery CreateDelivery(DeliveryOrderEditRecord editRecord) {
			if (editRecord == null) {
				throw new ArgumentNullException(nameof(editRecord));
			}

			return new Quarimex.Pos.Contracts.Data.Deliveries.Delivery {
				Id = editRecord.DeliveryId,
				Date = editRecord.GetDeliveryDateTime(),
				Type = editRecord.OrderType.OrderServiceType == OrderServiceType.DELIVERY_PICKUP
					? DeliveryType.Pickup
					: DeliveryType.Delivery,
				Address = CreateAddress(editRecord),
				SourceKey = editRecord.SourceKey,
				MarketingSource = editRecord.MarketingSource != null ? editRecord.MarketingSource.Name : null,
			};
		}

		private static Address CreateAddress(this DeliveryOrderEditRecord editRecord) {
			if (editRecord == null) {
				throw new ArgumentNullException(nameof(editRecord));
			}
			// No address is sent unless both the street address and the street are set. Region and
			// city are optional and become null when missing.
			if (editRecord.DeliveryStreetAddress == null || editRecord.DeliveryStreet == null) {
				return null;
			}

			return new Address {
				StreetName = editRecord.DeliveryStreet.Name,
				RegionName = editRecord.DeliveryRegion != null ? editRecord.DeliveryRegion.NameLocal : null,
				CityName = editRecord.DeliveryStreet.City != null ? editRecord.DeliveryStreet.City.Name : null
			};
		}

		#endregion
	}

}
