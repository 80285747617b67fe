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
  /// Represents discount item on regular discount card type.
  /// </summary>
  internal class SimpleDiscountItem : BaseDiscountCardItem
  {
    #region Private fields

    /// <summary>
    /// Сумма скидки, введённая пользователем (для скидки произвольной суммой).
    /// </summary>
    private decimal? flexibleSum;

    #endregion Private fields

    #region .ctor

    /// <summary>
    /// Инициализатор.
    /// </summary>
    public SimpleDiscountItem(DiscountCardType discountType)
      : base(discountType)
    {
    }

    #endregion .ctor

    #region Public methods

    /// <summary>
    /// Задаёт сумму скидки произвольной суммой: положительную для скидки, отрицательную для надбавки.
    /// </summary>
    public void SetSum(decimal sum)
    {
      flexibleSum = sum;
    }

    /// <see cref="BaseDiscountItem.Calculate"/>
    public override decimal Calculate(IDeliveryOrderItem orderEntry, decimal entryCost, decimal discountSumLimit)
    {
      // A percent of the entry cost; a discount takes no more than what is left of the entry, an
      // increase is not limited.
      var sum = CurrencyHelper.CurrencySpecificMoneyRound(entryCost * DiscountCardType.Percent / 100, false);
      return DiscountCardType.IsDiscount ? Math.Min(sum, discountSumLimit) : -sum;
    }

    /// <see cref="BaseDiscountItem.CalculateBySum"/>
    public override ICollection<Pair<Guid, decimal>> CalculateBySum(IEnumerable<OrderItemRecordBase> orderItems,
      IEnumerable<AppliedDiscountItem> regularDiscounts)
    {
      var totalSum = DiscountCardType.Mode == DiscountCardMode.FLEXIBLE_SUM
        ? flexibleSum.GetValueOrDefault()
        : (DiscountCardType.IsDiscount ? DiscountCardType.FixedSum : -DiscountCardType.FixedSum);
      // The sum is spread over what is left of each entry after the regular discounts.
      var entries = orderItems
        .Select(i => new Pair<Guid, decimal>(i.Id,
          i.Sum - ServiceFactory.Instance.DiscountsService.CalculateTotalDiscountForItem(regularDiscounts.ToList(), i)))
        .Where(i => i.Second > 0)
        .ToList();
      if (totalSum == 0 || entries.IsEmpty())
        return new List<Pair<Guid, decimal>>();

      // A discount can't exceed what is left of the order.
      var discountSum = totalSum > 0 ? Math.Min(totalSum, entries.Sum(e => e.Second)) : totalSum;
      return UniformDistributionOfDiscount(entries, discountSum)
        .Where(d => d.Value != 0)
        .Select(d => new Pair<Guid, decimal>(d.Key, d.Value))
        .ToList();
    }

    #endregion Public methods
  }
}
