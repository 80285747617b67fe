/*
 * Base for non-cash delivery payment properties; it adds a flag saying whether a zero payment is
 * allowed to the external and prepay flags passed to DeliveryPaymentItemProperties.
 */
using Brarovo.Data;

namespace Brarovo.Plugin.Delivery
{
	/// <summary>
	/// Свойства безнального платежа в доставке. Общий виртуальный класс для BraratroNonCashPaymentItemProperties и ExternalNonCashPaymentItemProperties.
	/// </summary>
	internal abstract class NonCashPaymentItemProperties : DeliveryPaymentItemProperties
	{
		private readonly bool zeroPaymentAllowed;

		public bool ZeroPaymentAllowed
		{
			get { return zeroPaymentAllowed; }
		}

		protected NonCashPaymentItemProperties(bool zeroPaymentAllowed, bool isExternalAndProcessed, bool isPrepay)
			: base(isExternalAndProcessed, isPrepay)
		{
			this.zeroPaymentAllowed = zeroPaymentAllowed;
		}

		/// <summary>
		/// Derives the flags from a payment item: isExternalAndProcessed is true only when the item
		/// is both external and processed externally.
		/// </summary>
		protected NonCashPaymentItemProperties(NonCashDeliveryPaymentItem item, bool zeroPaymentAllowed)
			: this(zeroPaymentAllowed, item.IsExternal && item.IsProcessedExternally, item.IsPrepay)
		{
		}
	}
}
