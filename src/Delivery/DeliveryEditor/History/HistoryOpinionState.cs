namespace Brarovo.Plugin.Delivery.Delivery.DeliveryEditor.History
{
    /// <summary>
    /// Что показывает боковая панель редактора: ничего, историю заказов и любимые блюда или мнение покупателя.
    /// </summary>
    public enum HistoryOpinionState
    {
        None,
        HistoryPreferred,
        CustomerOpinion
    }
}
