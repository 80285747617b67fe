namespace Brarovo.Plugin.Delivery.Delivery.DeliveryEditor.Discounts
{
    using Brarovo.UI.Common.Controls.MVVM;

    /// <summary>
    /// Тип Модели для представления скидки.
    /// </summary>
    internal interface IAvailableDiscountItemModel
    {
        /// <summary>
        /// Помечена ли скидка выбранной.
        /// </summary>
        bool Selected { get; set; }

        /// <summary>
        /// Имя скидки.
        /// </summary>
        string Name { get; }

        /// <summary>
        /// Сумма скидки в форматированном виде.
        /// </summary>
        string DiscountSumString { get; }

        /// <summary>
        /// Команда выбора скидки.
        /// </summary>
        Command SelectDiscountCommand { get; }
    }
}
