/*
 * Provides the data types used by the customer authorization and payment wizard, and converts a
 * delivery order edit record into order and request info objects. A free product row tracks an
 * editable amount and raises a change notification. The authorization info copies customer details
 * from the order and later takes balance and limits from card info. The converter fills one shared
 * set of order fields, then either adds delivery and address details or returns a request object.
 * Discounts are computed once per order and reused for every item.
 */
using System;
using System.ComponentModel;
using Brarovo.Plugin.Delivery.Delivery.DeliveryEditor.OrderRecords;
using Brarovo.Plugin.Delivery.Discounts;
using Brarovo.Plugin.Delivery.Services;
using braratroNet.Service.Contracts.Front.Data;
using Brarovo.Data;
using System.Collections.Generic;
using System.ServiceModel;
using System.Linq;
using Brarovo.Framework.Common;
using Barcodes = Brarovo.Framework.Common.Barcodes;
using FrontData = braratroNet.Service.Contracts.Front.Data;
using BraratroNetExternalIdType = braratroNet.Service.Contracts.Front.Data.BraratroNetExternalIdType;
using System.Drawing;
using DevExpress.Utils;
using Brarovo.Plugin.Delivery.Delivery;
using Brarovo.Plugin.Delivery.Properties;
using Brarovo.UI.Common.EditRecords;

namespace Brarovo.Plugin.Delivery.BraratroNet
{
	#region Free product model

	/// <summary>
	/// Editable row for one free product and size. Each instance gets a fresh Guid, so two rows for
	/// the same product stay distinct.
	/// </summary>
	internal sealed class BraratroNetFreeProductModel : EditRecord
	{
		public Guid Id
		{
			get { return id; }
		}

		public Data.Product Product { get { return product; } }

		public Data.ProductSize Size { get; private set; }

		public string Name { get { return product.NameLocal; } }

		public decimal Amount
		{
			get { return amount; }
			set
			{
				amount = value;
				// The change notification is raised only after the new value is stored, so
				// listeners read the updated amount.
				Changed("Amount");
			}
		}

		public BraratroNetFreeProductModel(Data.Product product, Data.ProductSize size)
		{
			if (product == null) { throw new ArgumentNullException("product"); }
			this.product = product;
			Size = size;
			id = Guid.NewGuid();
			amount = 0;
		}

		/// <summary>
		/// No property ever reports a validation error.
		/// </summary>
		public override void GetPropertyError(string propertyName, DevExpress.XtraEditors.DXErrorProvider.ErrorInfo info) { }

		private readonly Guid id;
		private readonly Data.Product product;
		private decimal amount;
	}

	#endregion

	/// <summary>
	/// Customer name, phone and card number are copied once from the order at construction. Balance
	/// and limits change only through UpdateCustomerPaymentInfo.
	/// </summary>
	public sealed class WizardCustomerAuthorizationInfo
	{
		internal WizardCustomerAuthorizationInfo(DeliveryOrderEditRecord editRecord)
		{
			if (editRecord == null) { throw new ArgumentNullException("editRecord"); }
			CustomerName = editRecord.CustomerName;
			// Phone is null when the order has no phone record.
			CustomerPhone = editRecord.CustomerPhone != null ? editRecord.CustomerPhone.PhoneNumber : null;
			CustomerCardNumber = editRecord.CustomerCardNumber;
		}

		public string CustomerCardNumber { get; }

		public string CustomerPhone { get; }

		public string CustomerName { get; }

		public bool? IsSimpleAuthorizationEnabled { get; set; }

		public BraratroNetExternalIdType AuthorizationType { get; set; }

		public string AuthorizationCode { get; set; }

		public decimal BraratroNetBonusBalance { get; private set; }

		public decimal? MaxPaymentSum { get; private set; }

		public decimal MaxPaymentPercent { get; private set; }

		/// <summary>
		/// Card, phone and source-key codes are passed through unchanged. A barcode is converted to
		/// EAN-8 when possible and otherwise returned as entered. Any other type throws
		/// InvalidEnumArgumentException.
		/// </summary>
		public string GetAuthorizationCode()
		{
			switch (AuthorizationType)
			{
				case BraratroNetExternalIdType.ServerCard:
				case BraratroNetExternalIdType.Phone:
				case BraratroNetExternalIdType.SourceKey:
					return AuthorizationCode;
				case BraratroNetExternalIdType.Barcode:
					string barcodeCustomerCardEan8;
					if (TryConvertBarcodeToBraratroEan8(AuthorizationCode, out barcodeCustomerCardEan8))
						return barcodeCustomerCardEan8;
					return AuthorizationCode;
				default:
					throw new InvalidEnumArgumentException("AuthorizationType", (int) AuthorizationType, typeof (BraratroNetExternalIdType));
			}
		}

		/// <summary>
		/// A six-character barcode is prefixed with 5 and then gets an EAN-8 check digit appended,
		/// giving eight characters. For 123456 the result is 5123456 followed by its check digit.
		/// Empty input or any other length is returned unchanged with false.
		/// </summary>
		private static bool TryConvertBarcodeToBraratroEan8(string barcode, out string result)
		{
			result = barcode;
			if (!barcode.IsNullOrEmpty() && barcode.Length == 6)
			{
				result = "5" + barcode;
				result += Brarovo.Framework.Common.Barcodes.BarcodeEan8.GetCheckSum(result);
				return true;
			}
			return false;
		}

		/// <summary>
		/// Overwrites balance and both payment limits from the card info, which must not be null.
		/// </summary>
		public void UpdateCustomerPaymentInfo(BraratroNetCardInfo cardInfo)
		{
			BraratroNetBonusBalance = cardInfo.CurrentBalance;
			MaxPaymentSum = cardInfo.MaxPaymentSum;
			MaxPaymentPercent = cardInfo.MaxPaymentPercent;
		}
	}

	public sealed class BraratroNetWizardCrashEventArgs : EventArgs
	{
		public string Error { get; private set; }

		public BraratroNetWizardCrashEventArgs(string error)
		{
			// Error text is required, so subscribers never receive a null message.
			if (error == null) { throw new ArgumentNullException("error"); }
			Error = error;
		}
	}

	public static class BraratroNetOrderInfoConverter
	{
		/// <summary>
		/// Fills the shared order fields and items, then marks the info as a delivery. The pickup
		/// service type maps to Pickup and every other type maps to Courier.
		/// </summary>
		internal static BraratroNetOrderInfo CreateBraratroNetOrderInfo(this DeliveryOrderEditRecord editRecord, PaymentType braratroNetPaymentType)
		{
			if (editRecord == null) { throw new ArgumentNullException("editRecord"); }

			BraratroNetOrderInfo info = editRecord.ToBraratroNetOrderInfo(braratroNetPaymentType);
			info.OrderType = BraratroNetOrderType.Delivery;
			info.OpenTime = editRecord.CreatedTime;

			info.Delivery = new FrontData.Delivery
			{
				DeliveryDate = editRecord.GetDeliveryDateTime(),
				DeliveryType = editRecord.OrderType.OrderServiceType == OrderServiceType.DELIVERY_PICKUP ? FrontData.DeliveryType.Pickup : FrontData.DeliveryType.Courier,
				ExternalId = editRecord.DeliveryId,
				SourceKey = editRecord.SourceKey,
				MarketingSource = editRecord.MarketingSource != null ? editRecord.MarketingSource.Name : null
			};

			// Address fields are set only when a street address exists. Street with its city, and
			// region, are each added only when present, so missing parts stay unset.
			if (editRecord.DeliveryStreetAddress != null)
			{
				info.Delivery.AddressBuilding = editRecord.DeliveryBuilding;
				info.Delivery.AddressFlat = editRecord.DeliveryFlat;
				info.Delivery.AddressHouse = editRecord.DeliveryHouse;
				info.Delivery.Entrance = editRecord.DeliveryEntrance;
				info.Delivery.Doorphone = editRecord.DeliveryDoorphone;
				info.Delivery.Floor = editRecord.DeliveryFloor;

				if (editRecord.DeliveryStreet != null)
				{
					info.Delivery.AddressStreet = new FrontData.Street { Id = editRecord.DeliveryStreet.Id, Name = editRecord.DeliveryStreet.Name };
					info.Delivery.AddressCity = new FrontData.City { Id = editRecord.DeliveryStreet.City.Id, Name = editRecord.DeliveryStreet.City.Name };
				}

				if (editRecord.DeliveryRegion != null)
				{
					info.Delivery.AddressRegion = new FrontData.Region { Id = editRecord.DeliveryRegion.Id, Name = editRecord.DeliveryRegion.NameLocal };
				}
			}

			return info;
		}

		private static BraratroNetOrderInfo ToBraratroNetOrderInfo(this DeliveryOrderEditRecord editRecord, PaymentType braratroNetPaymentType)
		{
			if (editRecord == null) { throw new ArgumentNullException("editRecord"); }

			BraratroNetOrderInfo orderInfo = new BraratroNetOrderInfo();

			FillBraratroNetOrderInfoFromOrder(orderInfo, editRecord, braratroNetPaymentType);

			return orderInfo;
		}

		/// <summary>
		/// Uses the same filling as the order info path but returns a request object, which the
		/// shared fill method accepts as an order info.
		/// </summary>
		internal static BraratroNetRequestInfo ToBraratroNetRequestInfo(this DeliveryOrderEditRecord editRecord, PaymentType braratroNetPaymentType)
		{
			if (editRecord == null) { throw new ArgumentNullException("editRecord"); }

			BraratroNetRequestInfo requestInfo = new BraratroNetRequestInfo();

			FillBraratroNetOrderInfoFromOrder(requestInfo, editRecord, braratroNetPaymentType);

			return requestInfo;
		}

		private static void FillBraratroNetOrderInfoFromOrder(BraratroNetOrderInfo orderInfo, DeliveryOrderEditRecord editRecord, PaymentType braratroNetPaymentType)
		{
			orderInfo.OrderId = editRecord.OrderId.ToString();
			// Sum and FullSum both start at the order sum.
			orderInfo.Sum = orderInfo.FullSum = editRecord.OrderSum;
			orderInfo.Items = GetBraratroNetOrderItems(editRecord, braratroNetPaymentType);
			int deliveryNumber;
			// A delivery number that is not a valid integer leaves Number at 0, because TryParse
			// outputs 0 on failure.
			int.TryParse(editRecord.DeliveryNumber, out deliveryNumber);
			orderInfo.Number = deliveryNumber;
			orderInfo.GuestsCount = editRecord.PersonsCount;
		}

		private static IList<BraratroNetOrderItem> GetBraratroNetOrderItems(this DeliveryOrderEditRecord editRecord, PaymentType braratroNetPaymentType)
		{
			if (editRecord == null) { throw new ArgumentNullException("editRecord"); }

			// Discounts are calculated once for the whole order and reused for every item's
			// after-discount sum.
			var appliedDiscounts = ServiceFactory.Instance.DiscountsService.CalculateOrderDiscounts(editRecord, editRecord.DiscountItems, false).ToList();

			List<BraratroNetOrderItem> orderItems = editRecord
				.ItemRecords
				.GetAllNotDeletedItems()
				.SelectMany(i =>
					{
						List<BraratroNetOrderItem> list = new List<BraratroNetOrderItem>
						{
							CreateBraratroNetOrderItem(i, appliedDiscounts, braratroNetPaymentType)
						};

						list.AddRange(i.Children.Where(b => !b.IsEmpty).Select(b => CreateBraratroNetOrderItem(b, appliedDiscounts, braratroNetPaymentType)));
						return list;
					})
				.ToList();

			return orderItems;
		}

		private static bool IsIncompatibleWithCategory(PaymentType braratroNetPaymentType, ProductCategory category)
		{
			// A null category list means every category is compatible. Otherwise the category must
			// appear in the list.
			return braratroNetPaymentType.CompatibleCategories != null && !braratroNetPaymentType.CompatibleCategories.Contains(category);
		}

		private static bool? IsIncompatibleWithProduct(PaymentType braratroNetPaymentType, Data.Product product)
		{
			if (product == null) { throw new ArgumentNullException("product"); }
			// Without a payment type, compatibility is unknown and is returned as null.
			if (braratroNetPaymentType == null) { return null; }
			return IsIncompatibleWithCategory(braratroNetPaymentType, product.Category);
		}

		private static BraratroNetOrderItem CreateBraratroNetOrderItem(OrderItemRecordBase orderEntry, List<AppliedDiscountItem> appliedDiscounts, PaymentType braratroNetPaymentType)
		{
			if (orderEntry == null) { throw new ArgumentNullException("orderEntry"); }

			BraratroNetOrderItem result = new BraratroNetOrderItem
			{
				Id = orderEntry.Id,
				Amount = orderEntry.Amount,
				ProductCode = orderEntry.Product.Num,
				ProductName = orderEntry.Product.NameLocal
			};

			result.ProductCategory = (orderEntry.Product.Category == null) ? null : orderEntry.Product.Category.NameLocal;

			bool? isIncompatible = IsIncompatibleWithProduct(braratroNetPaymentType, orderEntry.Product);
			// Negating a null bool? yields null, so CanBePayedWithBraratroNet is null when no
			// payment type was given.
			result.CanBePayedWithBraratroNet = !isIncompatible;

			OrderItemRecord orderItem;
			// Comment and fixed price are copied only for OrderItemRecord entries. Other entries
			// leave them unset.
			if ((orderItem = orderEntry as OrderItemRecord) != null)
			{
				result.Comment = orderItem.Comment;
				result.FixedPrice = orderItem.Price;
			}

			result.Sum = orderEntry.Sum;
			// Subtracts this item's share of the order-wide discounts: sum 300 with 50 of discount
			// on the item gives 250.
			result.SumAfterDiscount = orderEntry.Sum - ServiceFactory.Instance.DiscountsService.CalculateTotalDiscountForItem(appliedDiscounts, orderEntry);

			return result;
		}
	}
}
