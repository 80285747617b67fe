using Brarovo.Common.Interfaces;
using Brarovo.Data;
using Brarovo.Framework.Common.Currency;
using Brarovo.Plugin.Delivery.Services;
using Brarovo.Plugin.Delivery.Delivery.DeliveryEditor.OrderRecords;

namespace Brarovo.Plugin.Delivery.Discounts
{
  /// <summary>
  /// Represents discount item on round discount type.
  /// </summary>
  internal abstract class RoundDiscountItem : BaseDiscountItem
  {
    #region Public properties

    /// <summary>
    /// Сумма на которую округлились заказ.
    /// </summary>
    public abstract decimal DiscountSum { get; set; }

    #endregion Public properties
  }
}
