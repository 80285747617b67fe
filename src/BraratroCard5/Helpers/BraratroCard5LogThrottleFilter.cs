using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using log4net;
using Brarovo.Framework.Common.Log;
using Brarovo.Plugin.Delivery.Configuration;

namespace Brarovo.Plugin.Delivery.BraratroCard5.Helpers
{
    /// <summary>
    /// Фильтр логов BraratroCard5:
    ///     1. Позволяет избежать дублирования сообщений, если они повторяются быстрее определенного порога времени;
    ///     2. Автоматически очищает кэш от хэшей дублированных сообщений старше порогового значения.
    /// </summary>
    internal class BraratroCard5LogThrottleFilter : IDisposable
    {
        /// <summary>
        /// Lazy gives one thread-safe shared instance, and the configuration threshold is read only
        /// once, when it is first used.
        /// </summary>
        private static readonly Lazy<BraratroCard5LogThrottleFilter> instance = new Lazy<BraratroCard5LogThrottleFilter>(
                    () => new BraratroCard5LogThrottleFilter());
        private readonly ILog logger;
        /// <summary>
        /// A null threshold turns throttling off: every message is logged and the cache is never
        /// pruned.
        /// </summary>
        private readonly int? spamThreshold;
        /// <summary>
        /// Message hash mapped to the whole seconds on the stopwatch when that message was last
        /// logged in full.
        /// </summary>
        private readonly IDictionary<int, long> messagesLogTime = new ConcurrentDictionary<int, long>();
        /// <summary>
        /// A monotonic stopwatch is used instead of wall-clock time, so system clock changes do not
        /// affect the throttle window.
        /// </summary>
        private readonly Stopwatch sw;

        private BraratroCard5LogThrottleFilter()
        {
            logger = LogManager.GetLogger(typeof(BraratroCard5LogThrottleFilter));
            spamThreshold = BraratroCard5Configuration.Instance.LogThrottleThresholdInSeconds;
            sw = Stopwatch.StartNew();
        }

        /// <summary>
        /// Экземпляр фильтра.
        /// </summary>
        public static BraratroCard5LogThrottleFilter Instance => instance.Value;

        /// <summary>
        /// Фильтрация записи об ошибке в лог.
        /// </summary>
        /// <param name="exception">Исключение, произошедшее при работе BraratroCard5.</param>
        public void Error(Exception exception)
        {
            // Repeats within the window are logged only at Trace level, so the full error is still
            // traceable at a lower level.
            CheckAndLog(getHashCodeMethod: () => GetHashCode(exception.Message, exception.StackTrace),
                        logAction: () => logger.Error(exception),
                        alternativeAction: () => logger.Trace(exception.Message));
        }

        /// <summary>
        /// Фильтрация записи об ошибке в лог.
        /// </summary>
        /// <param name="message">Сообщение об ошибке.</param>
        /// <param name="exception">Исключение, произошедшее при работе BraratroCard5.</param>
        public void Error(string message, Exception exception)
        {
            CheckAndLog(getHashCodeMethod: () => GetHashCode(message, exception.Message, exception.StackTrace),
                        logAction: () => logger.Error(message, exception),
                        alternativeAction: () => logger.Trace(message + "\r\n" + exception.StackTrace));
        }

        /// <summary>
        /// Фильтрация записи о предупреждении в лог.
        /// </summary>
        /// <param name="message">Сообщение, которое должно попасть в лог.</param>
        public void Warn(string message)
        {
            CheckAndLog(getHashCodeMethod: () => GetHashCode(message),
                        logAction: () => logger.Warn(message),
                        alternativeAction: () => logger.Trace(message));
        }

        /// <summary>
        /// Фильтрация записи об отладочном сообщении в лог.
        /// </summary>
        /// <param name="message">Сообщение, которое должно попасть в лог.</param>
        public void Debug(string message)
        {
            CheckAndLog(getHashCodeMethod: () => GetHashCode(message),
                        logAction: () => logger.Debug(message),
                        alternativeAction: () => logger.Trace(message));
        }

        /// <summary>
        /// Фильтрация записи об информационном сообщении в лог.
        /// </summary>
        /// <param name="message">Сообщение, которое должно попасть в лог.</param>
        public void Info(string message)
        {
            CheckAndLog(getHashCodeMethod: () => GetHashCode(message),
                        logAction: () => logger.Info(message),
                        alternativeAction: () => logger.Trace(message));
        }

        /// <summary>
        /// After Dispose the stopwatch stops, so elapsed time stops moving and later messages keep
        /// comparing against a frozen "now".
        /// </summary>
        public void Dispose()
        {
            messagesLogTime.Clear();
            sw.Stop();
        }

        private void CheckAndLog(Func<int> getHashCodeMethod, Action logAction, Action alternativeAction)
        {
            var hashCode = getHashCodeMethod();
            // This read happens outside the lock. Concurrent callers may both see no entry, so
            // both log the message in full; that is acceptable for log throttling.
            var hasBeenLogged = messagesLogTime.TryGetValue(hashCode, out var logTimeInSeconds);
            var now = sw.Elapsed.TotalSeconds;
            // The check is inclusive. With a threshold of 10, a repeat 10.0 s after the last full
            // log is still suppressed.
            if (spamThreshold.HasValue && hasBeenLogged && (now - logTimeInSeconds) <= spamThreshold.Value)
            {
                alternativeAction();
                // The debug note is written directly to the logger, so the throttle does not apply
                // to it.
                logger.DebugFormat("Skipping message with hash {0} as the same was written {1:0.0}s ago.", hashCode, now - logTimeInSeconds);
                return;
            }
            logAction();

            lock (messagesLogTime)
            {
                // Rounding to whole seconds can shift the window by up to half a second; for
                // example, 12.6 s is stored as 13.
                messagesLogTime[hashCode] = Convert.ToInt64(now);
                if (spamThreshold.HasValue)
                {
                    // The dictionary is concurrent, so removing entries while enumerating does not
                    // throw. Entries older than the threshold are dropped, which keeps the cache
                    // small.
                    foreach (var item in messagesLogTime.Where(kvp => (now - kvp.Value) > spamThreshold.Value))
                    {
                        messagesLogTime.Remove(item);
                    }
                }
            }
        }

        private static int GetHashCode(params object[] array)
        {
            // This is an order-sensitive combination of the parts' hashes. A null element throws,
            // and a hash collision can wrongly suppress an unrelated message.
            return array.Aggregate(0, (current, elem) => unchecked(current * 31 ^ elem.GetHashCode()));
        }
    }
}
