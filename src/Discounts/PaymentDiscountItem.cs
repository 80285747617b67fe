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
  /// Represents the discount item associated with a payment type.
  /// </summary>
  internal sealed class PaymentDiscountItem : BaseDiscountItem
  {
    #region private fields

    private readonly DiscountType discountType;

    private readonly PaymentType paymentType;

    private readonly decimal discountsSum;

    #endregion private fields

    #region .ctor

    /// <summary>
    /// Initializes a new instance of the <see cref="PaymentDiscountItem"/> class.
    /// </summary>
    /// <param name="discountType">Тип скидки. Должен соответствовать тому, который задан в <paramref name="paymentType" />.</param>
    /// <param name="paymentType">Тип оплаты, на основании которого создается запись по скидке.
    ///  Тип платежа должен "требовать" применения скидки.
    /// </param>
    /// <param name="discountsSum">Общая сумма скидок для заказа.
    /// В этой сумме не должно быть округления, и она не должна превышать сумму заказа.
    /// Эта сумма будет послана для других скидок, по которым должны быть сделаны списания, но которые не будут
    /// применены в связи с применением данной скидки.
    /// </param>
    ///
    /// <exception cref="ArgumentNullException">При любом параметре равным null.</exception>
    public PaymentDiscountItem(DiscountType discountType, PaymentType paymentType, decimal discountsSum)
    {
      if (discountType == null)
        throw new ArgumentNullException("discountType");

      if (paymentType == null)
        throw new ArgumentNullException("paymentType");

      this.discountType = discountType;
      this.paymentType = paymentType;
      // The sum is stored unrounded; rounding happens per item in CalculateBySum.
      this.discountsSum = discountsSum;
    }

    #endregion .ctor

    #region BaseDiscountItem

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
      // Items in categories the payment type is incompatible with are excluded. The others are
      // reduced by the regular discounts already on them, and items that end up negative are
      // dropped.
      var removableItems =
        orderItems.Where(i => !paymentType.IsIncompatibleWithCategory(i.Product.Category))
          .Select(
            i =>
            new Pair<Guid, decimal>(
              i.Id,
              i.Sum - ServiceFactory.Instance.DiscountsService.CalculateTotalDiscountForItem(regularDiscounts.ToList(), i)))
          .Where(i => i.Second >= 0)
          .ToList();
      if (removableItems.IsEmpty())
        return new List<Pair<Guid, decimal>>();

      var discountableSum = removableItems.Sum(e => e.Second);
      // When the discount equals the full remaining sum, or nothing remains, every item is
      // discounted by its whole remaining amount, and the scaling below is skipped.
      if (discountsSum == discountableSum || discountableSum == 0)
        return removableItems;
      // Example: a discount of 45 over remaining sums of 60 and 40 gives k = 0.45, so the shares
      // are 27 and 18.
      var k = discountsSum / discountableSum;

      var actualDiscountSum = discountsSum;
      var discountSums = new Dictionary<Guid, decimal>();
      foreach (var item in removableItems)
      {
        // Each share is rounded by currency rules and then capped by the item sum and by the
        // discount still left.
        var discount = Math.Min(Math.Min(CurrencyHelper.CurrencySpecificMoneyRound(item.Second * k, false), item.Second), actualDiscountSum);
        actualDiscountSum -= discount;
        discountSums[item.First] = discount;
      }

      //add lost currency to discount of positions
      if (actualDiscountSum != 0)
      {
        // Leftover from rounding goes, in list order, to items not yet fully discounted. If none
        // has headroom left, the leftover stays unassigned.
        foreach (var pair in removableItems.Where(pair => pair.Second > discountSums[pair.First]))
        {
          var balance = Math.Min(pair.Second - discountSums[pair.First], actualDiscountSum);
          actualDiscountSum -= balance;
          discountSums[pair.First] += balance;
        }
      }

      return discountSums.Select(p => new Pair<Guid, decimal>(p.Key, p.Value)).ToList();
    }
    #endregion BaseDiscountItem
  }
}
