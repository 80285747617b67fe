using System;
using Brarovo.Data;

namespace Brarovo.Plugin.Delivery.BraratroCard5.Data
{
    /// <summary>
    /// класс для данных частичной оплаты
    /// </summary>
    public sealed class InitializedPayment
    {
        /// <summary>
        /// Тип оплаты, которым будет произведена частичная оплата
        /// </summary>
        public PaymentType PaymentType { get; private set; }

        /// <summary>
        /// Сумма оплаты
        /// </summary>
        public decimal Sum { get; private set; }

        /// <summary>
        /// Данные авторизации
        /// </summary>
        public BraratroCard51AuthorizationData AuthorizationData { get; private set; }

        /// <summary>
        /// Конструктор класа InitializedPayment
        /// </summary>
        /// <param name="paymentType">Тип оплаты платежа</param>
        /// <param name="sum">Сумма платежа</param>
        /// <param name="data">Данные авторизации</param>
        public InitializedPayment(PaymentType paymentType, decimal sum, BraratroCard51AuthorizationData data)
        {
            if (paymentType == null)
            {
                throw new ArgumentNullException("paymentType");
            }
            if (data == null)
            {
                throw new ArgumentNullException("data");
            }
            // Zero and negative sums are rejected, so callers must skip creating the payment when
            // nothing is paid.
            if (sum <= 0)
            {
                throw new ArgumentException("sum");
            }
            PaymentType = paymentType;
            Sum = sum;
            AuthorizationData = data;
        }
    }
}
