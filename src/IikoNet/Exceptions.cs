using System.ServiceModel;
using Brarovo.Framework.Common;
using iikoNet.Service.Contracts.Front.Exceptions;
using Brarovo.Plugin.Delivery.Properties;

namespace Brarovo.Plugin.Delivery.IikoNet
{
    /// <summary>
    /// Exception which is thrown when the iikoNet is not configured properly.
    /// </summary>
    internal sealed class IikoNetConfigurationException : IikoNetException
    {
        #region Public methods

        /// <summary>
        /// Инициализирует объект класса <see cref="IikoNetConfigurationException"/>.
        /// </summary>
        /// <param name="message">Сообщение об ошибке.</param>
        public IikoNetConfigurationException(string message) : base(message)
        {
        }

        #endregion
    }

    /// <summary>
    /// Base class for iikoNet exceptions.
    /// </summary>
    internal class IikoNetException : BrarovoException
    {
        #region Public constructor

        /// <summary>
        /// Инициализирует объект класса <see cref="IikoNetException"/>.
        /// </summary>
        /// <param name="message">Сообщение об ошибке.</param>
        public IikoNetException(string message) : base(message)
        {
        }

        #endregion
    }

    /// <summary>
    /// Container of error description.
    /// </summary>
    internal sealed class ErrorDescription
    {
        /// <summary>
        /// Gets or sets the error description for log.
        /// </summary>
        /// <value>The error description for log.</value>
        public string ErrorForLog { get; set; }

        /// <summary>
        /// Gets or sets the error description for user.
        /// </summary>
        /// <value>The error description for user.</value>
        public string ErrorForUser { get; set; }
    }
}
