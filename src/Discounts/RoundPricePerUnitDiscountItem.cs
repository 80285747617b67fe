using System;
using System.Collections.Generic;
using System.Linq;
using Brarovo.Common.Interfaces;
using Brarovo.Data;
using Brarovo.Framework.Common;
using Brarovo.Plugin.Delivery.Delivery.DeliveryEditor.OrderRecords;
using Brarovo.Plugin.Delivery.Services;

namespace Brarovo.Plugin.Delivery.Discounts
{
  /// <summary>
  /// Represents discount item rounding the price per unit of each entry down (service fee).
  /// </summary>
  internal sealed class RoundPricePerUnitDiscountItem : RoundDiscountItem
  {
    private readonly ServiceFeeDiscountType discountType;

    /// <summary>
    /// Инициализатор.
    /// </summary>
    public RoundPricePerUnitDiscountItem(ServiceFeeDiscountType discountType)
    {
      if (discountType == null)
        throw new ArgumentNullException("discountType");

      this.discountType = discountType;
    }

    /// <see cref="RoundDiscountItem.DiscountSum" />
    public override decimal DiscountSum { get; set; }

    /// <see cref="BaseDiscountItem.DiscountType" />
    public override DiscountType DiscountType { get { return discountType; } }

    /// <see cref="BaseDiscountItem.DiscountCardType" />
    public override DiscountCardType DiscountCardType { get { return null; } }

    /// <see cref="BaseDiscountItem.Calculate" />
    public override decimal Calculate(IDeliveryOrderItem orderEntry, decimal entryCost, decimal discountSumLimit)
    {
      throw new NotSupportedException("Calculate method can be applied only for regular discounts.");
    }

    /// <see cref="BaseDiscountItem.CalculateBySum" />
    public override ICollection<Pair<Guid, decimal>> CalculateBySum(IEnumerable<OrderItemRecordBase> orderItems,
      IEnumerable<AppliedDiscountItem> regularDiscounts)
    {
      // The price per unit left after the other discounts is rounded down to a whole number.
      // Example: 3 units for 10.50 cost 3.50 each, so 0.50 per unit, 1.50 in all, is taken off.
      return orderItems
        .Where(i => i.Amount > 0)
        .Select(i => new
        {
          i.Id,
          i.Amount,
          Price = (i.Sum - ServiceFactory.Instance.DiscountsService.CalculateTotalDiscountForItem(regularDiscounts.ToList(), i)) / i.Amount
        })
        .Where(i => i.Price > 0)
        .Select(i => new Pair<Guid, decimal>(i.Id, (i.Price - Math.Floor(i.Price)) * i.Amount))
        .Where(i => i.Second != 0)
        .ToList();
    }
  }
}
