/*
 * Holds the card number, external id, discount and net payment sum of a non-cash payment item,
 * built either from explicit values or from a stored delivery payment item. Both constructors
 * derive the net sum the same way, and the description combines these values with the base
 * description.
 */
using System;
using Brarovo.Data;
using Brarovo.Framework.Common;
using Brarovo.Framework.Common.Currency;

namespace Brarovo.Plugin.Delivery.BraratroNet
{
	internal class BraratroNetPaymentItemProperties : NonCashPaymentItemProperties
	{
		public string CardNumber { get; private set; }

		public BraratroNetExternalIdType BraratroNetExternalIdType { get; private set; }

		public string ExternalId { get; private set; }

		public bool IsExternal { get; private set; }

		public decimal Discount { get; private set; }

		public decimal PaymentSum { get; private set; }

		/// <summary>
		/// The base receives true as its second argument only when the payment is both external and
		/// processed externally.
		/// </summary>
		public BraratroNetPaymentItemProperties(string cardNumber, BraratroNetExternalIdType braratroNetExternalIdType, string externalId, decimal discount, decimal paymentFullSum, bool isExternal, bool isProcessedExternally)
			: base(true, isExternal & isProcessedExternally, false)
		{
			CardNumber = cardNumber;
			BraratroNetExternalIdType = braratroNetExternalIdType;
			ExternalId = externalId;
			Discount = discount;
			// The net sum is clamped at zero, so a discount larger than the full sum never gives a
			// negative payment: full sum 500 with discount 600 gives 0.
			PaymentSum = Math.Max(paymentFullSum - discount, 0M);
			IsExternal = isExternal;
		}

		public BraratroNetPaymentItemProperties(BraratroNetDeliveryPaymentItem item)
			: base(item, true)
		{
			CardNumber = item.CardNumber;
			BraratroNetExternalIdType = item.ExternalIdType;
			ExternalId = item.ExternalId;
			Discount = item.Discount;
			PaymentSum = Math.Max(item.Sum - item.Discount, 0M);
			IsExternal = item.IsExternal;
		}

		public override string GetPropertiesDescription()
		{
			var items = new System.Collections.Generic.List<string>(3);
			// Zero discount and zero payment parts are left out, so the base description is always
			// last and may be the only part.
			if (Discount != 0M)
			{
				items.Add(string.Format(Properties.Resources.BraratroNetDiscountDescriptionFormat, CurrencyHelper.MoneyToString(Discount)));
			}
			if (PaymentSum != 0M)
			{
				items.Add(string.Format(Properties.Resources.BraratroNetPaymentDescriptionFormat, CurrencyHelper.MoneyToString(PaymentSum)));
			}

			items.Add(base.GetPropertiesDescription());

			return items.Join(" ");
		}
	}
}
