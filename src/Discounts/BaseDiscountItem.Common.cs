using System;
using System.Collections.Generic;
using System.Linq;
using Brarovo.Common.Interfaces;
using Brarovo.Data;
using Brarovo.Framework.Common;
using Brarovo.Framework.Common.Currency;
using Brarovo.Plugin.Delivery.Delivery.DeliveryEditor.OrderRecords;
using Brarovo.Plugin.Delivery.Services;

namespace Brarovo.Plugin.Delivery.Discounts
{
  /// <summary>
  /// Представляет данные об применённой скидке.
  /// </summary>
  internal sealed class AppliedDiscountItem
  {
    #region Properties

    /// <summary>
    /// Возвращает скидку, к которой привязана данная примененная скидка.
    /// </summary>
    public BaseDiscountItem Discount { get; private set; }

    /// <summary>
    /// Определяет, является ли эта скидка скидкой по карте IikoCard5.
    /// </summary>
    public bool IsIikoCard51Discount
    {
      // Payment-type discounts have a null DiscountCardType, so the null check is required before
      // reading the flag.
      get { return Discount.DiscountCardType != null && Discount.DiscountCardType.IsIikoCard51Discount; }
    }

    /// <summary>
    /// Суммы этой скидки по отдельным позициям. Суммы скидки здесь не равны 0.
    /// Название метода, ставшее нелогичным в рамках общего рефакторинга, оставляется в связи с 
    /// остортотивностью правок методов в рамках рефакторинга на текущий момент.
    /// </summary>
    public Dictionary<Guid, decimal> NonZeroDiscountSumsByOrderEntry
    {
      get
      {
        // Returns a copy on every call, so callers cannot change the sums this item holds.
        return new Dictionary<Guid, decimal>(discountsByItems);
      }
    }

    #endregion Properties


    #region Fields

    private readonly Dictionary<Guid, decimal> discountsByItems;

    #endregion Fields


    #region .ctor

    /// <summary>
    /// Инициализирует новый экземпляр класса <see cref="AppliedDiscountItem"/>.
    /// </summary>
    /// <param name="discount">Скидка, к которой принадлежит данная примененная скидка.</param>
    /// <param name="discountsByItems">Суммы скидки по отдельным позициям.</param>
    public AppliedDiscountItem(BaseDiscountItem discount, Dictionary<Guid, decimal> discountsByItems)
    {
      if (discount == null)
        throw new ArgumentNullException("discount");
      if (discountsByItems == null)
        throw new ArgumentNullException("discountsByItems");
      Discount = discount;
      // The input dictionary is copied, so later changes to the caller's dictionary do not affect
      // this item.
      this.discountsByItems = new Dictionary<Guid, decimal>(discountsByItems);
    }
    #endregion .ctor


    #region Public methods

    /// <summary>
    /// Возвращает суммарную сумму скидки. 
    /// </summary>
    public decimal GetDiscountSum()
    {
      return discountsByItems.Sum(d => d.Value);
    }

    #endregion Public methods


    #region Overriden methods

    /// <see cref="Object.Equals(Object)"/>
    public override bool Equals(object obj)
    {
      if (obj == null || !(obj is AppliedDiscountItem))
      {
        return false;
      }
      return Equals((AppliedDiscountItem)obj);
    }

    private bool Equals(AppliedDiscountItem other)
    {
      // Two applied discounts are equal when their discounts are equal and their totals match,
      // even if the sums are spread differently across items.
      return Equals(Discount, other.Discount)
        && GetDiscountSum() == other.GetDiscountSum();
    }

    /// <see cref="Object.GetHashCode"/>
    public override int GetHashCode()
    {
      // Only Discount is hashed, because the total sum is derived from the per-item amounts; items
      // that are equal by Equals always share a hash.
      return Discount != null
        ? Discount.GetHashCode()
        : 0;
    }

    #endregion Overriden methods



    #region operators

    public static bool operator ==(AppliedDiscountItem item1, AppliedDiscountItem item2)
    {
      // Two null references compare equal, and null never equals a non-null item.
      if (ReferenceEquals(item1, null))
      {
        return ReferenceEquals(item2, null);
      }
      if (ReferenceEquals(item2, null))
      {
        return false;
      }
      return item1.Equals(item2);
    }

    public static bool operator !=(AppliedDiscountItem item1, AppliedDiscountItem item2)
    {
      return !(item1 == item2);
    }

    #endregion operators
  }
}
