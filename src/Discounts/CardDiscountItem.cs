using System;
using Brarovo.Data;

namespace Brarovo.Plugin.Delivery.Discounts
{
  /// <summary>
  /// Represents discount item on regular card (not iikoCard 5.1).
  /// </summary>
  internal sealed class CardDiscountItem : SimpleDiscountItem
  {
    #region Private fields

    private readonly DiscountCard card;
    private readonly string cardNumber;

    #endregion

    #region .ctor

    /// <summary>
    /// Инициализатор.
    /// </summary>
    public CardDiscountItem(DiscountCardType discountType, DiscountCard card, string cardNumber)
      : base(discountType)
    {
      // Only card is checked for null; cardNumber is stored as given and may be null.
      if (card == null)
        throw new ArgumentNullException("card");

      this.card = card;
      this.cardNumber = cardNumber;
    }
    #endregion

    #region Public properties

    /// <summary>
    /// Возвращает карту скидки.
    /// </summary>
    public DiscountCard Card
    {
      get { return card; }
    }

    /// <summary>
    /// Возвращает номер карты.
    /// </summary>
    public string CardNumber
    {
      get { return cardNumber; }
    }

    #endregion
  }
}
