/*
 * Holds per-item discount sums for a card type whose IsIikoCard51Discount flag is set. The sums
 * come from outside, through the constructor or UpdateDiscountItem. CalculateBySum turns them into
 * per-item amounts by capping each stored sum at what the item has left after regular discounts.
 * Calculate always throws.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Brarovo.Common.Interfaces;
using Brarovo.Data;
using Brarovo.Framework.Common;
using Brarovo.Plugin.Delivery.Services;
using Brarovo.Plugin.Delivery.Delivery.DeliveryEditor.OrderRecords;

namespace Brarovo.Plugin.Delivery.Discounts
{
  /// <summary>
  /// Represents discount item on iikoCard 5.0 discount type (usual by iikoCard 5.x).
  /// </summary>
  internal sealed class IikoCard5DiscountItem : BaseDiscountCardItem
  {
    #region Private fields

    /// <summary>
    /// Суммы скидки по позициям заказа.
    /// </summary>
    private readonly Dictionary<Guid, decimal> discountsByItems = new Dictionary<Guid, decimal>();

    #endregion Private fields


    #region .ctor

    /// <summary>
    /// Инициализатор.
    /// </summary>
    public IikoCard5DiscountItem(DiscountCardType discountType)
      : base(discountType)
    {
      // The check runs after the base constructor, so a null type has already thrown
      // ArgumentNullException there before this flag is read.
      if (!discountType.IsIikoCard51Discount)
      {
        throw new InvalidOperationException("IikoCardDiscountItem can be created only by IikoCard5 discount.");
      }
    }
    public IikoCard5DiscountItem(DiscountCardType discountType, Dictionary<Guid, decimal> discountsByItems)
      : this(discountType)
    {
      this.discountsByItems.Set(discountsByItems);
    }

    #endregion

    #region Public methods

    /// <see cref="BaseDiscountItem.Calculate"/>.
    public override decimal Calculate(IDeliveryOrderItem orderEntry, decimal entryCost, decimal discountSumLimit)
    {
      throw new NotSupportedException("Calculate method can be applied only for regular discounts.");
    }

    /// <see cref="BaseDiscountItem.CalculateBySum"/>.
    public override ICollection<Pair<Guid, decimal>> CalculateBySum(IEnumerable<OrderItemRecordBase> orderItems,
      IEnumerable<AppliedDiscountItem> regularDiscounts)
    {
      // With no stored sums there is nothing to grant, so the shared empty array is returned
      // without querying the discounts service.
      if (discountsByItems.IsEmpty())
        return Empty;
      // Each item's remaining sum is its Sum minus the total of the regular discounts on it; items
      // left below zero are dropped and get no discount.
      var orderRecords = orderItems
        .Select(i => new
        {
          OrderItemId = i.Id,
          Sum = i.Sum - ServiceFactory.Instance.DiscountsService.CalculateTotalDiscountForItem(regularDiscounts.ToList(), i)
        })
        .Where(i => i.Sum >= 0)
        .ToList();
      if (orderRecords.IsEmpty())
        return Empty;
      // The left outer join keeps every remaining item, and an item with no stored sum gets a
      // discount of 0.
      var discount = orderRecords
        .LeftOuterJoin(discountsByItems, i => i.OrderItemId, i => i.Key)
        .Select(pair => new
        {
          pair.First.OrderItemId,
          pair.First.Sum,
          Discount = pair.Second.HasValue ? pair.Second.Value.Value : 0
        })
        .ToList();

      // Example: an item with sum 100, regular discounts 30 and a stored sum of 80 gets min(70,
      // 80) = 70.
      return discount.Select(i => new Pair<Guid, decimal>(i.OrderItemId, Math.Min(i.Sum, i.Discount)))
        .ToList();
    }

    /// <summary>
    /// Обновляет суммы скидки по позициям заказа.
    /// </summary>
    public void UpdateDiscountItem(Dictionary<Guid, decimal> itemsDiscounts)
    {
      discountsByItems.Set(itemsDiscounts);
    }

    #endregion Public methods
    private static readonly Pair<Guid, decimal>[] Empty = { };
  }
}
