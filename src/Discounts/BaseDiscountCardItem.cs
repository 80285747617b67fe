using System;
using Brarovo.Data;

namespace Brarovo.Plugin.Delivery.Discounts
{
  /// <summary>
  /// Represents the base discount item associated with a discount card type.
  /// </summary>
  internal abstract class BaseDiscountCardItem : BaseDiscountItem
  {
    #region Private fields

    private readonly DiscountCardType discountType;

    #endregion Private fields

    #region .ctor

    /// <summary>
    /// Инициализатор.
    /// </summary>
    protected BaseDiscountCardItem(DiscountCardType discountType)
    {
      if (discountType == null)
        throw new ArgumentNullException("discountType");

      // One object backs both DiscountType and DiscountCardType, so the two properties always
      // return the same instance.
      this.discountType = discountType;
    }

    #endregion .ctor

    #region BaseDiscountItem

    /// <see cref="BaseDiscountItem.DiscountType" />
    public override DiscountType DiscountType { get { return discountType; } }

    /// <see cref="BaseDiscountItem.DiscountCardType" />
    public override DiscountCardType DiscountCardType { get { return discountType; } }

    #endregion BaseDiscountItem
  }
}
