namespace Brarovo.Plugin.Delivery
{
    #region Using Directives

    using System.Collections.Generic;

    using Brarovo.Data;

    #endregion

    /// <summary>
    /// Тип Модели карты <see cref="DeliveryRegionsMap"/>, хранящей информацию о текущем состоянии данных.
    /// </summary>
    internal interface IDeliveryRegionsMapModel
    {
        /// <summary>
        /// Может ли пользователь менять <see cref="SelectedTerminal"/>.
        /// Достаточно ли у пользователя прав для редактирования Подразделений.
        /// </summary>
        bool CanChangeTerminal { get; }

        /// <summary>
        /// Терминалы, активные в системе.
        /// </summary>
        IEnumerable<DeliveryTerminal> AllActiveRegisteredTerminals { get; }

        /// <summary>
        /// Терминал, выбранный в данный момент.
        /// </summary>
        DeliveryTerminal SelectedTerminal { get; set; }

        /// <summary>
        /// Шаблон Html карты.
        /// </summary>
        string MapHtml { get; }

        /// <summary>
        /// Терминалы, активные на этой конфигурации в системе.
        /// </summary>
        IEnumerable<DeliveryTerminal> FilteredByCurrentConceptionTerminals { get; }

        /// <summary>
        /// Были ли изменения на Карте.
        /// </summary>
        bool IsChanged { get; } 
    }
}
