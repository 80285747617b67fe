/*
 * Turns exceptions from iikoNet service calls into an ErrorDescription that holds one text for the
 * user and one for the log. WrapIikoNetException checks the exception against a chain of types,
 * most specific first. For typed service faults it asks GetFaultDescription to map the fault
 * reason code to a localized resource. Every input, including null, yields a non-null description.
 */
using System;
using System.ServiceModel;
using iikoNet.Service.Contracts.Front.Exceptions;
using Brarovo.Plugin.Delivery.Properties;

namespace Brarovo.Plugin.Delivery.IikoNet
{
    /// <summary>
    /// Методы расширения для работы с ошибками.
    /// </summary>
    internal static class IikoNetExceptionExtensions
    {
        /// <summary>
        /// Возвращает расшифровку кода ошибки.
        /// </summary>
        /// <param name="faultReason">Код ошибки.</param>
        /// <returns>Расшифровка или <see langword="null"/> в случае, если ошибка не распознана.</returns>
        private static string GetFaultDescription(this IikoNetFaultReason faultReason)
        {
            // Only four reason codes have a text; any other code yields null, and the caller then
            // falls back to the fault's own message.
            switch (faultReason)
            {
                case IikoNetFaultReason.UserNotFoundByPhone:
                    return Resources.IikoNetFaultReasonUserNotFoundByPhone;
                case IikoNetFaultReason.CardNotFound:
                    return Resources.IikoNetFaultReasonCardNotFound;
                case IikoNetFaultReason.IikoNetNotActivated:
                    return Resources.IikoNetFaultReasonIikoNetNotActivated;
                case IikoNetFaultReason.InsufficientFunds:
                    return Resources.IikoNetFaultReasonInsufficientFunds;
                default:
                    return null;
            }
        }

        /// <summary>
        /// Оборачивает ошибки iikoNet.
        /// </summary>
        /// <param name="exception">Исходное исключение.</param>
        /// <returns>Обработанный объект исключения/<see langword="null"/> в том случае, если исходное исключение не относится к iikoNet.</returns>
        public static ErrorDescription WrapIikoNetException(this Exception exception)
        {
            // The typed fault must be tested before the plain FaultException check below. It
            // derives from FaultException and would otherwise lose its detail.
            var faultException = exception as FaultException<IikoNetServiceFault>;

            if (faultException != null)
            {
                // The log text is the reason translation matching the current culture, followed by
                // the detail message in parentheses with no space before it.
                return new ErrorDescription
                    {
                        ErrorForUser = faultException.Detail.FaultReason.GetFaultDescription() ?? faultException.Message,
                        ErrorForLog = faultException.Reason.GetMatchingTranslation().Text + "(" +
                                      faultException.Detail.Message + ")"
                    };
            }
            // Untyped faults get the same generic text for both the user and the log.
            if (exception is FaultException)
            {
                var error = Resources.IikoNetUnknownServiceFailedError;
                return new ErrorDescription
                    {
                        ErrorForUser = error,
                        ErrorForLog = error
                    };
            }
            // FaultException derives from CommunicationException, so this branch only sees
            // communication errors that are not faults.
            if (exception is CommunicationException)
            {
                // The log text fills the template with the exception message, plus the inner
                // exception's message on a new line when one exists.
                var error = string.Format(
                    Resources.IikoNetConnectionFailedErrorTemplate,
                    exception.Message + (exception.InnerException != null ? Environment.NewLine + exception.InnerException.Message : string.Empty));
                // The user text leaves out the outer message and shows only the inner one; Trim
                // strips whitespace at either end of the formatted text.
                return new ErrorDescription
                    {
                        ErrorForLog = error,
                        ErrorForUser = string.Format(
                                           Resources.IikoNetConnectionFailedErrorTemplate,
                                           exception.InnerException != null ? Environment.NewLine + exception.InnerException.Message : string.Empty).Trim()
                    };
            }
            if (exception is TimeoutException)
            {
                var error = Resources.IikoNetServiceTimeoutError;
                return new ErrorDescription
                    {
                        ErrorForUser = error,
                        ErrorForLog = error
                    };
            }

            // The configuration exception's own message is used for both texts.
            var configurationException = exception as IikoNetConfigurationException;
            if (configurationException != null)
            {
                return new ErrorDescription
                    {
                        ErrorForUser = configurationException.Message,
                        ErrorForLog = configurationException.Message
                    };
            }

            // Any other exception, or a null one, ends here: the user text is null and only the
            // log gets a generic text.
            return new ErrorDescription
                {
                    ErrorForUser = null,
                    ErrorForLog = Resources.IikoNetUnknownExceptionError
                };
        }
    }
}
