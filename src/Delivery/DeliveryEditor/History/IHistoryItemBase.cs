namespace Brarovo.Plugin.Delivery.Delivery.DeliveryEditor.History
{
    using System;
    using System.Collections.Generic;

    using Brarovo.Data;

    /// <summary>
    /// Содержит функции, необходимые от любой реализации истории заказа.
    /// </summary>
    internal interface IHistoryItemBase
    {
        /// <summary>
        /// Id элемента истории.
        /// </summary>
        Guid Id { get; }

        /// <summary>
        /// Id родителя.
        /// </summary>
        Guid ParentId { get; }

        /// <summary>
        /// Продукт.
        /// </summary>
        Product Product { get; }

        /// <summary>
        /// Размер продукта.
        /// </summary>
        ProductSize ProductSize { get; }

        /// <summary>
        /// Количество.
        /// </summary>
        decimal Amount { get; }

        /// <summary>
        /// Исключён.
        /// </summary>
        bool Excluded { get; set; }

        /// <summary>
        /// Элемент, из-за которого был исключён (вложенные модификаторы). 
        /// </summary>
        IHistoryItemBase ExcludedBecauseOf { get; set; }

        /// <summary>
        /// Список некорректных модификаторов.
        /// </summary>
        List<IHistoryItemBase> NotValidModifiers { get; }

        /// <summary>
        /// Остаток продукта в стоп-листе.
        /// </summary>
        decimal? StopListProductBalance { get; set; }

        /// <summary>
        /// Текст строчки.
        /// </summary>
        string Title { get; }
    }
}
