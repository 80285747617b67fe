/*
 * Keeps a delivery customer's saved addresses in step with the address fields of the order being
 * edited, and copies dishes and compounds from past orders or preferred dishes into that order.
 * CanCopyHistoryItems decides whether a history entry may be copied. CopyHistoryItems and
 * CopyPreferredDishesItems then pass each dish to CopyDishOrderItemToDelivery and each compound to
 * CopyCompoundOrderItemToDelivery. After that, they recheck stop-list status, required-modifier
 * exclusions and prices over all item records. A copied dish either adds its amount to an existing
 * matching line or is inserted as a new line together with its modifiers.
 */
#nullable disable
using System;
using System.Collections.Generic;
using System.Linq;
using DevExpress.XtraEditors.DXErrorProvider;
using log4net;
using Brarovo.Common;
using Brarovo.Common.DeliveryRestrictions;
using Brarovo.Common.Extensions;
using Brarovo.Data;
using Brarovo.Framework.Common;
using Brarovo.Plugin.Delivery.Delivery.DeliveryEditor.History;
using Brarovo.Plugin.Delivery.Delivery.DeliveryEditor.OrderRecords;
using Brarovo.Plugin.Delivery.Delivery.DeliveryEditor.Products;
using Brarovo.UI.Common.Controllers;

namespace Brarovo.Plugin.Delivery;

internal sealed partial class DeliveryEditController : CachedEntityEditController<DeliveryOrder, DeliveryOrderEditRecord>
{
	/// <summary>
	/// Edits customer.Addresses in place and may write "-" into record.DeliveryHouse. If the
	/// record's street address equals a saved address, that address is overwritten from the record.
	/// Otherwise, when a street is set, an alike saved address is refreshed, or a new main address
	/// is added when none is alike.
	/// </summary>
	private static void CreateOrUpdateCustomerAddress(Customer customer, DeliveryOrderEditRecord record)
	{
		// Invalid addresses are dropped first, even for pickup orders, so the matching below never
		// selects one.
		customer.Addresses.RemoveAll((Address a) => !a.IsValid());
		if (record.OrderType.OrderServiceType == OrderServiceType.DELIVERY_PICKUP)
		{
			return;
		}
		// flag is true when the new address format is used together with city, international or
		// no-post-code addressing. In that case an empty house number is expected and is filled
		// without a warning.
		bool flag = CompanySetup.Corporation.UseAddressNewFormat() && (CompanySetup.Corporation.UseAddressCity() || CompanySetup.Corporation.UseAddressIntNoPostCode() || CompanySetup.Corporation.UseAddressInternational());
		// The ?? "" makes a null house count as empty, so it too becomes "-".
		if ((record.DeliveryHouse ?? "").IsNullOrEmpty())
		{
			record.DeliveryHouse = "-";
			if (!flag)
			{
				Log.Warn($"HouseNumber can't be empty. Delivery({record.DeliveryId}) Customer({customer.Id}).");
			}
		}
		Address address = null;
		if (record.DeliveryStreetAddress != null && record.DeliveryStreetAddress.Address != null)
		{
			IAddress current = record.DeliveryStreetAddress.Address;
			// The match uses Address.Equals against the chosen IAddress, not the looser IsAlike
			// check used further down.
			address = customer.Addresses.FirstOrDefault((Address a) => ((object)a).Equals(current));
			if (address != null)
			{
				address.AdditionalInfo = record.DeliveryAddressComment.TrimSafe();
				address.Building = record.DeliveryBuilding.TrimSafe();
				address.Flat = record.DeliveryFlat.TrimSafe();
				address.House = record.DeliveryHouse.TrimSafe();
				address.Line1 = record.DeliveryLine1.TrimSafe();
				address.Line2 = record.DeliveryLine2.TrimSafe();
				address.Entrance = record.DeliveryEntrance.TrimSafe();
				address.Floor = record.DeliveryFloor.TrimSafe();
				address.Doorphone = record.DeliveryDoorphone.TrimSafe();
				address.ExternalCartographyId = record.DeliveryExternalCartographyId.TrimSafe();
				// Every address loses the main flag before the matched one gets it back, so the
				// matched address ends up as the only main address.
				foreach (Address address2 in customer.Addresses)
				{
					address2.IsMainAddress = false;
				}
				address.IsMainAddress = true;
				address.Region = record.DeliveryRegion;
			}
		}
		// A matched street address ends the work here. A chosen street address with no saved match
		// falls through to the street-based search.
		if (record.DeliveryStreetAddress != null && record.DeliveryStreetAddress.Address != null && address != null)
		{
			return;
		}
		// When no street is set and no street address matched, nothing changes beyond the removal
		// of invalid addresses.
		if (record.DeliveryStreet != null)
		{
			Address address3 = null;
			// The loop clears the main flag on every address while it searches, and the last alike
			// address wins when several match.
			foreach (Address address4 in customer.Addresses)
			{
				address4.IsMainAddress = false;
				if (address4.IsAlike(record.DeliveryStreet, record.DeliveryHouse, record.DeliveryBuilding, record.DeliveryFlat))
				{
					address3 = address4;
				}
			}
			if (address3 != null)
			{
				// Blank Line1 or Line2 on the record is recalculated from the address rather than
				// cleared. Doorphone, entrance, floor and comment are overwritten only when the
				// record holds a non-blank value, so existing details are kept otherwise.
				address3.Line1 = (string.IsNullOrWhiteSpace(record.DeliveryLine1) ? address3.GetOrCalculateLine1(preferFullAddress: false) : record.DeliveryLine1.TrimSafe());
				address3.Line2 = (string.IsNullOrWhiteSpace(record.DeliveryLine2) ? address3.CalculateLine2() : record.DeliveryLine2.TrimSafe());
				if (!string.IsNullOrWhiteSpace(record.DeliveryDoorphone))
				{
					address3.Doorphone = record.DeliveryDoorphone.TrimSafe();
				}
				if (!string.IsNullOrWhiteSpace(record.DeliveryEntrance))
				{
					address3.Entrance = record.DeliveryEntrance.TrimSafe();
				}
				if (!string.IsNullOrWhiteSpace(record.DeliveryFloor))
				{
					address3.Floor = record.DeliveryFloor.TrimSafe();
				}
				if (!string.IsNullOrWhiteSpace(record.DeliveryAddressComment))
				{
					address3.AdditionalInfo = record.DeliveryAddressComment.TrimSafe();
				}
				return;
			}
			// This check uses IsNullOrWhiteSpace, so a house made only of spaces, which passed the
			// earlier check, also becomes "-".
			if (string.IsNullOrWhiteSpace(record.DeliveryHouse))
			{
				record.DeliveryHouse = "-";
			}
			// The new address is created as main, and the loop above has already cleared the flag
			// on every other address.
			address = new Address(isMainAddress: true, record.DeliveryLine1.TrimSafe(), record.DeliveryLine2.TrimSafe(), record.DeliveryHouse.TrimSafe(), record.DeliveryBuilding.TrimSafe(), record.DeliveryFlat.TrimSafe(), record.DeliveryEntrance.TrimSafe(), record.DeliveryFloor.TrimSafe(), record.DeliveryDoorphone.TrimSafe(), record.DeliveryAddressComment.TrimSafe(), record.DeliveryStreet, record.DeliveryRegion, record.DeliveryExternalCartographyId, record.DeliveryIndex.TrimSafe());
			customer.Addresses.Add(address);
		}
	}

	/// <summary>
	/// Only PreferredDishesHistoryItemDish entries are copied. Any other item does nothing, not
	/// even the stop-list and price refresh.
	/// </summary>
	public void CopyPreferredDishesItems(DeliveryOrderEditRecord editRecord, Delivery.DeliveryEditor.History.PreferredDishesItemBase record, Delivery.DeliveryEditor.History.PreferredDishesModel historyOrdersModel)
	{
		if (record is Delivery.DeliveryEditor.History.PreferredDishesHistoryItemDish preferredDishesHistoryItemDish)
		{
			IHistoryItemDish historyOrderItemDish = preferredDishesHistoryItemDish;
			CopyDishOrderItemToDelivery(historyOrderItemDish, editRecord, historyOrdersModel);
			UpdateItemRecordsStopListStatus(editRecord.ItemRecords, editRecord.DeliveryTerminal);
			editRecord.ItemRecords.OfType<OrderItemParentProductRecord>().ForEach(delegate(OrderItemParentProductRecord i)
			{
				i.UpdateRecordHasRequiredModifiersExcluded(editRecord.DeliveryTerminal, editRecord.GetDeliveryDateTime());
			});
			InitializePrices(editRecord);
		}
	}

	/// <summary>
	/// Modifiers and compound components return false on their own. A whole order is copyable only
	/// if it has at least one dish or compound child and every such child passes validation. Any
	/// other record type returns true.
	/// </summary>
	public bool CanCopyHistoryItems(IHistoryItemBase record, IHistoryItemsModel historyOrdersModel)
	{
		if (record is IHistoryItemModifier || record is IHistoryItemCompoundComponent)
		{
			return false;
		}
		if (record is IHistoryItemDish historyOrderItemDish)
		{
			return ValidateDish(historyOrderItemDish);
		}
		if (record is HistoryOrderItemCompound historyOrderItemCompound)
		{
			return ValidateCompound(historyOrderItemCompound);
		}
		if (record is HistoryOrder)
		{
			List<IHistoryItemBase> list = historyOrdersModel.Items.Where((IHistoryItemBase e) => e.ParentId == record.Id && (e is HistoryOrderItemDish || e is HistoryOrderItemCompound)).ToList();
			if (!list.Any<IHistoryItemBase>())
			{
				return false;
			}
			foreach (IHistoryItemBase item in list)
			{
				if (item is IHistoryItemDish historyOrderItemDish2 && !ValidateDish(historyOrderItemDish2))
				{
					return false;
				}
				if (item is HistoryOrderItemCompound historyOrderItemCompound2 && !ValidateCompound(historyOrderItemCompound2))
				{
					return false;
				}
			}
		}
		return true;
	}

	private bool ValidateCompound(HistoryOrderItemCompound historyOrderItemCompound)
	{
		if (!historyOrderItemCompound.ValidateCompoundComponents())
		{
			return false;
		}
		if (!historyOrderItemCompound.ValidateIsSplittable())
		{
			return false;
		}
		if (historyOrderItemCompound.Children.Any((HistoryOrderItemBase c) => c.Product.Deleted))
		{
			return false;
		}
		return true;
	}

	/// <summary>
	/// A dish with no product passes. Only an excluded dish, or one whose product is deleted,
	/// fails.
	/// </summary>
	private bool ValidateDish(IHistoryItemDish historyOrderItemDish)
	{
		if (historyOrderItemDish.Excluded)
		{
			return false;
		}
		if (historyOrderItemDish.Product != null && historyOrderItemDish.Product.Deleted)
		{
			return false;
		}
		return true;
	}

	/// <summary>
	/// For a whole order, all of its dishes are copied before its compounds. The refresh steps run
	/// last because merging and inserting change ItemRecords, and prices depend on the final list.
	/// </summary>
	public void CopyHistoryItems(DeliveryOrderEditRecord editRecord, HistoryOrderItemBase record, HistoryOrdersModel historyOrdersModel)
	{
		if (record is HistoryOrderItemCompound)
		{
			IHistoryItemCompound historyOrderItemCompound = record as IHistoryItemCompound;
			CopyCompoundOrderItemToDelivery(historyOrderItemCompound, editRecord);
		}
		else if (record is HistoryOrderItemDish)
		{
			IHistoryItemDish historyOrderItemDish = record as IHistoryItemDish;
			CopyDishOrderItemToDelivery(historyOrderItemDish, editRecord, historyOrdersModel);
		}
		else if (record is HistoryOrder historyOrder)
		{
			historyOrdersModel.Orders.Where((HistoryOrderItemBase el) => el.ParentId == historyOrder.Id && el is HistoryOrderItemDish).ForEach(delegate(HistoryOrderItemBase el)
			{
				CopyDishOrderItemToDelivery((IHistoryItemDish)el, editRecord, historyOrdersModel);
			});
			historyOrdersModel.Orders.Where((HistoryOrderItemBase el) => el.ParentId == historyOrder.Id && el is HistoryOrderItemCompound).ForEach(delegate(HistoryOrderItemBase el)
			{
				CopyCompoundOrderItemToDelivery((IHistoryItemCompound)el, editRecord);
			});
		}
		UpdateItemRecordsStopListStatus(editRecord.ItemRecords, editRecord.DeliveryTerminal);
		editRecord.ItemRecords.OfType<OrderItemParentProductRecord>().ForEach(delegate(OrderItemParentProductRecord i)
		{
			i.UpdateRecordHasRequiredModifiersExcluded(editRecord.DeliveryTerminal, editRecord.GetDeliveryDateTime());
		});
		InitializePrices(editRecord);
	}

	/// <summary>
	/// Excluded dishes are skipped without any message.
	/// </summary>
	private void CopyDishOrderItemToDelivery(IHistoryItemDish historyOrderItem, DeliveryOrderEditRecord deliveryOrderEditRecord, IHistoryItemsModel historyOrdersModel)
	{
		if (historyOrderItem.Excluded)
		{
			return;
		}
		// The copy goes to the guest whose empty line takes new products, or to the last guest
		// when no empty line is left.
		PersonRecord orderItemRecordBase = deliveryOrderEditRecord.ItemRecords.GetCurrentEmptyRecord()?.Person
			?? deliveryOrderEditRecord.ItemRecords.GetAllGuests().Last(person => !person.IsRoot);
		OrderItemParentProductRecord addingItemRecord = historyOrderItem.CreateDish(orderItemRecordBase);
		// Without a split between persons, the new line hangs off the root record rather than the
		// guest.
		if (!deliveryOrderEditRecord.SplitBetweenPersons)
		{
			addingItemRecord.ParentId = deliveryOrderEditRecord.ItemRecords.RootRecord.Id;
		}
		// Candidates are lines that are unprinted and have the same product and size. They are
		// then narrowed by comment: an equal comment, or a null comment when the history dish has
		// none. A line whose comment is an empty string never matches a dish without a comment.
		List<OrderItemParentProductRecord> list = new List<OrderItemParentProductRecord>();
		list.AddRange(from el in deliveryOrderEditRecord.ItemRecords.GetAllItems()
			where CheckIfApplicant(el, addingItemRecord)
			select el);
		if (historyOrderItem is HistoryOrderItemBase historyOrderItemBase && !historyOrderItemBase.Comment.IsNullOrEmpty())
		{
			list = list.Where((OrderItemParentProductRecord el) => el.Comment == historyOrderItemBase.Comment).ToList();
		}
		else
		{
			list = list.Where((OrderItemParentProductRecord el) => el.Comment == null).ToList();
		}
		// Modifiers are built for every history modifier whose ParentId is the dish's Id, and they
		// are bound to the new record before it is known whether the dish will merge.
		List<OrderItemModifierRecord> list2 = (from el in historyOrdersModel.Items.OfType<IHistoryItemModifier>()
			where el.ParentId == historyOrderItem.Id
			select el).Select((IHistoryItemModifier el) => (OrderItemModifierRecord)el.CreateModifier(addingItemRecord)).ToList();
		// Set when the product offers a simple modifier (no group) or a modifier group that the
		// copied modifiers do not cover. The user is then asked to edit the modifiers.
		bool needEditModifiers = false;
		if (addingItemRecord.Product != null)
		{
			ProductExtentions.GetMergedSimpleModifiersFromSchemaAndAdditions(addingItemRecord.Product).ForEach(delegate(ISimpleChoiceBinding k)
			{
				// A simple binding counts as covered only by a copied modifier that has no group
				// and the same product Id.
				if (list2.All((OrderItemModifierRecord el) => el.ProductGroup != null || el.Product.Id != k.Product.Id))
				{
					needEditModifiers = true;
				}
			});
			ProductExtentions.GetMergedGroupModifiersFromSchemaAndAdditions(addingItemRecord.Product).ForEach(delegate(IGroupChoiceBinding k)
			{
				if (list2.All((OrderItemModifierRecord el) => !Equals(el.ProductGroup, k.ProductGroup)))
				{
					needEditModifiers = true;
				}
			});
		}
		// Merging needs the same number of modifiers, and each copied one must match group,
		// product and amount. Example: a copy with two modifiers never merges into a line that
		// has three.
		OrderItemParentProductRecord orderItemParentProductRecord = list.FirstOrDefault((OrderItemParentProductRecord applicant) => list2.Count == applicant.Children.OfType<OrderItemModifierRecord>().Count() && list2.All((OrderItemModifierRecord el) => applicant.Children.OfType<OrderItemModifierRecord>().Any((OrderItemModifierRecord c) => Equals(c.ProductGroup, el.ProductGroup) && c.Product.Id == el.Product.Id && c.Amount == el.Amount)));
		if (orderItemParentProductRecord == null)
		{
			addingItemRecord.Children.AddRange(list2);
			foreach (OrderItemModifierRecord item in list2)
			{
				deliveryOrderEditRecord.ItemRecords.Add(item);
			}
			// Modifiers are added to ItemRecords before their parent. PositionToInsertOrderItem
			// returning -1 means the dish is appended at the end instead.
			int num = deliveryOrderEditRecord.ItemRecords.PositionToInsertOrderItem(orderItemRecordBase);
			if (num == -1)
			{
				deliveryOrderEditRecord.ItemRecords.Add(addingItemRecord);
			}
			else
			{
				deliveryOrderEditRecord.ItemRecords.Insert(num, addingItemRecord);
			}
			// When the modifier dialog returns false, the new dish and its modifiers are taken out
			// of ItemRecords again.
			if (needEditModifiers && !SetItemModifers(deliveryOrderEditRecord, addingItemRecord, mustShowDialog: true))
			{
				deliveryOrderEditRecord.ItemRecords.Remove(addingItemRecord);
				foreach (OrderItemModifierRecord item2 in list2)
				{
					deliveryOrderEditRecord.ItemRecords.Remove(item2);
				}
			}
		}
		else
		{
			// On a merge only the amount grows, for example 2 plus a copied 1 gives 3. The built
			// record and modifiers are dropped, and no modifier dialog is shown, even when
			// needEditModifiers is set.
			orderItemParentProductRecord.Amount += addingItemRecord.Amount;
		}
	}

	/// <summary>
	/// A line qualifies only if it is unprinted and has an equal product. Size matters only when
	/// the new dish has one. For example, a sizeless copy matches a line of any size, while a copy
	/// sized S matches only a line with the same size Id.
	/// </summary>
	private bool CheckIfApplicant(OrderItemRecordBase orderItem, OrderItemParentProductRecord addingItemRecord)
	{
		if (orderItem.IsPrinted)
		{
			return false;
		}
		if (orderItem.Product == null || !orderItem.Product.Equals(addingItemRecord.Product))
		{
			return false;
		}
		if (addingItemRecord.Size != null && (orderItem.Size == null || orderItem.Size.Id != addingItemRecord.Size.Id))
		{
			return false;
		}
		return true;
	}
}
