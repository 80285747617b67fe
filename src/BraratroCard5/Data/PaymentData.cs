using System;
using Quarimex.Pos.Contracts.Data;
using Brarovo.Framework.Data;

namespace Brarovo.Plugin.Delivery.BraratroCard5.Data
{
    /// <summary>
    /// Данные о списании бонусов с карты гостя
    /// </summary>
    [Serializable]
    public sealed class PaymentData
    {
        /// <summary>
        /// Данные авторизации гостя
        /// </summary>
        public AuthorizationData AuthData { get; set; }

        /// <summary>
        /// Флаг пропуска этого этапа BraratroCard
        /// </summary>
        public bool Skipped { get; set; }

        /// <summary>
        /// Размер скидки, предоставленной гостю
        /// </summary>
        public decimal DiscountSum { get; set; }

        /// <summary>
        /// Списания кошельков, возможные с текущей карты.
        /// </summary>
        public SerializableDictionary<Guid, decimal> WalletPayments { get; set; }
    }
}
