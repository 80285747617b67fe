/*
 * Carries the outcome of an operation as a success flag plus an optional exception, and can be
 * created only through the three factory methods because the constructor is private. Only
 * CreateException sets Exception, so a plain failure leaves it null.
 */
namespace Brarovo.Plugin.Delivery
{
    using System;

    internal class CallResult
    {
        /// <summary>
        /// Признак успеха
        /// </summary>
        public bool Success { get; set; }

        /// <summary>
        /// Если возникло исключение
        /// </summary>
        public Exception Exception { get; set; }

        private CallResult()
        {
        }

        public static CallResult CreateSuccess()
        {
            return new CallResult { Success = true };
        }

        public static CallResult CreateFailed()
        {
            return new CallResult { Success = false };
        }

        public static CallResult CreateException(Exception exception)
        {
            return new CallResult { Exception = exception, Success = false };
        }
    }
}
