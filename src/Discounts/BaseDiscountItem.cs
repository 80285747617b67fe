using System;
using System.Collections.Generic;
using System.Linq;
using Brarovo.Common.Interfaces;
using Brarovo.Data;
using Brarovo.Framework.Common;
using Brarovo.Framework.Common.Currency;
using Brarovo.Plugin.Delivery.Delivery.DeliveryEditor.OrderRecords;

namespace Brarovo.Plugin.Delivery.Discounts
{
  /// <summary>
  /// Represents the base discount item.
  /// </summary>
  internal abstract class BaseDiscountItem
  {
    #region Public methods

    /// <summary>
    /// Вычисляет сумму скидки, которая будет применена к позиции заказа.
    /// Не вычисляет максимально допустимую сумму.
    /// </summary>
    public abstract decimal Calculate(IDeliveryOrderItem orderEntry,
      decimal entryCost, decimal discountSumLimit);

    /// <summary>
    /// Возвращает локальный тип скидки, которую представляет данный объект.
    /// </summary>
    public abstract DiscountType DiscountType { get; }

    /// <summary>
    /// Возвращает тип карты скидки, которую представляет данный объект.
    /// Для типов скидок, которые не связаны с картами скидок, возвращает null.
    /// </summary>
    public abstract DiscountCardType DiscountCardType { get; }

    /// <summary>
    /// Рассчитывает скидку для переданных записей позиций заказа по первенствующим скидкам,
    /// причём так, как будто позиции заказа могут сойтись в одном "чеке" и
    /// общая сумма, учитывающая запрет на применение подходящих по сумме скидок,
    /// не может превышать указанной.
    /// </summary>
    /// <param name="orderItems">Позиции заказа, по которым надо рассчитать сумму скидки.</param>
    /// <param name="regularDiscounts">Список простых скидок.</param>
    /// <returns>Не null. Коллекция пар id позиции - сумма скидки по позиции.</returns>
    public abstract ICollection<Pair<Guid, decimal>> CalculateBySum(IEnumerable<OrderItemRecordBase> orderItems,
    IEnumerable<AppliedDiscountItem> regularDiscounts);

    /// <summary>
    /// Добавляет примененную скидку к позициям заказа.
    /// </summary>
    /// <param name="discountSums">Суммы скидок по позициям.</param>
    public AppliedDiscountItem Apply(Dictionary<Guid, decimal> discountSums)
    {
      return new AppliedDiscountItem(this, discountSums);
    }
    #endregion Public methods

    #region Common methods

    /// <summary>
    /// Распределяет скидку равномерно по позициям заказа.
    /// </summary>
    /// <param name="orderEntriesWithSum">
    /// Позиции, по которым распределяется скидка с суммами позиций.
    /// </param>
    /// <param name="totalDiscountSum">
    /// Общая сумма скидки.
    /// </param>
    protected static Dictionary<Guid, decimal> UniformDistributionOfDiscount(List<Pair<Guid, decimal>> orderEntriesWithSum, decimal totalDiscountSum)
    {
      // Example: entries of 100 and 50 with a total discount of 30 give ratio 0.2, so the shares
      // are 20 and 10.
      var totalDiscountableSum = orderEntriesWithSum.Sum(i => i.Second);
      //коэффициент, показывающий какую часть от суммы позиции нужно списать, итер.
      var ratio = totalDiscountableSum == 0 ? 0 : totalDiscountSum / totalDiscountableSum;
      //для позиций, у которых сумма = 0, списание равномерное
      var averageDiscountSum = totalDiscountableSum == 0 ? totalDiscountSum / orderEntriesWithSum.Count : 0;

      //остаток нераспределённой суммы скидки
      var leftDiscountSum = totalDiscountSum;
      //для каждого блюда в заказе вычисляем сумму скидки по нему
      var discountSums = new Dictionary<Guid, decimal>();
      foreach (var entryWithSum in orderEntriesWithSum)
      {
        var entryDiscountSum = CurrencyHelper.CurrencySpecificMoneyRound(ratio == 0
                                                                       ? averageDiscountSum
                                                                       : entryWithSum.Second * ratio, false);
        // A positive discount is capped by the entry sum and by what is left to give out. A
        // non-positive total instead uses Max against the remainder.
        var discountSum = totalDiscountSum > 0
                       ? Math.Min(Math.Min(entryDiscountSum, entryWithSum.Second), leftDiscountSum)
                       : Math.Max(entryDiscountSum, leftDiscountSum);
        // The remainder shrinks with every entry, so the rounded shares can never add up to more
        // than the total.
        leftDiscountSum -= discountSum;
        discountSums[entryWithSum.First] = discountSum;
      }

      //распределяем остаток - добавляем к первой попавшейся позиции, на корректность этого влияет
      //то, что позиции заказа хранятся в массиве
      if (leftDiscountSum != decimal.Zero)
      {
        // Rounding can leave some of the discount unassigned. That leftover is added in list order
        // to entries that still have headroom below their sums.
        foreach (var orderEntryWithSum in orderEntriesWithSum.Where(pair => pair.Second > discountSums[pair.First]))
        {
          var balance = Math.Min(orderEntryWithSum.Second - discountSums[orderEntryWithSum.First],
                                 leftDiscountSum);
          leftDiscountSum -= balance;
          discountSums[orderEntryWithSum.First] += balance;
        }
      }

      return discountSums;
    }
    #endregion Common methods

    #region System.Object methods

    #region Equals

    private bool Equals(BaseDiscountItem other)
    {
      // Equality depends only on DiscountType, so two items of the same type are equal even if
      // their amounts or cards differ.
      return Equals(DiscountType, other.DiscountType);
    }

    #endregion Equals


    /// <see cref="Object.Equals(System.Object)"/>
    public override bool Equals(object obj)
    {
      if (obj == null)
        return false;

      if (ReferenceEquals(this, obj))
        return true;

      return (obj is BaseDiscountItem) && Equals((BaseDiscountItem)obj);
    }

    /// <see cref="Object.GetHashCode"/>
    public override int GetHashCode()
    {
      // The hash uses the same key as Equals, so equal items fall into the same hash bucket.
      return DiscountType.GetHashCode();
    }

    #endregion System.Object members

    #region operators

    /// <summary>
    /// Determines whether two BaseDiscountItems have the same value.
    /// </summary>
    /// <param name="left">An instance of the <see cref="BaseDiscountItem"/> class.</param>
    /// <param name="right">An instance of the <see cref="BaseDiscountItem"/> class.</param>
    /// <returns>True if the the left operand and the right operand have the same value.</returns>
    public static bool operator ==(BaseDiscountItem left, BaseDiscountItem right)
    {
      return Equals(left, right);
    }

    /// <summary>
    /// Determines whether two BaseDiscountItems have different values.
    /// </summary>
    /// <param name="left">An instance of the <see cref="BaseDiscountItem"/> class.</param>
    /// <param name="right">An instance of the <see cref="BaseDiscountItem"/> class.</param>
    /// <returns>True if the left operand and the right operand have different values.</returns>
    public static bool operator !=(BaseDiscountItem left, BaseDiscountItem right)
    {
      return !Equals(left, right);
    }

    #endregion operators
  }
}
