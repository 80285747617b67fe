namespace Brarovo.Plugin.Delivery
{
    /// <summary>
    /// Возможные состояния проверки окна редактирования доставок.
    /// </summary>
    public enum DeliveryEditingStep
    {
        /// <summary>
        /// Пользователь вводит.
        /// </summary>
        Editing = 0,

        /// <summary>
        /// Предварительная проверка.
        /// </summary>
        PreValidation,

        /// <summary>
        /// Финальная валидация.
        /// </summary>
        Validation,

        Creation
    }
}
