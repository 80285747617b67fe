using System;

namespace Brarovo.Plugin.Delivery.BraratroCard5
{
    /// <summary>
    /// Ошибка обращения к POS-серверу braratroCard 5 (отказ сервера, связь, таймаут); Message готов к показу пользователю.
    /// </summary>
    [Serializable]
    public sealed class BraratroCard5Exception : Exception
    {
        public BraratroCard5Exception(string message, Exception innerException = null)
            : base(message, innerException)
        {
        }
    }
}
