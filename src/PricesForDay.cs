using System.Collections.Generic;
using Brarovo.Plugin.Delivery.Delivery;

namespace Brarovo.Plugin.Delivery
{
    /// <summary>
    /// Цены прайс-листов на один учётный день: по продукту, подразделению и размеру.
    /// </summary>
    internal sealed class PricesForDay
    {
        public IDictionary<PriceListsRepository.SimplePriceListItemKey, IList<SimplePriceListItem>> Prices { get; } =
            new Dictionary<PriceListsRepository.SimplePriceListItemKey, IList<SimplePriceListItem>>();

        /// <summary>
        /// Позиции прайс-листов по ключу; null, если их нет.
        /// </summary>
        public IList<SimplePriceListItem> TryGetPriceLists(PriceListsRepository.SimplePriceListItemKey key)
        {
            IList<SimplePriceListItem> items;
            return Prices.TryGetValue(key, out items) ? items : null;
        }
    }
}
