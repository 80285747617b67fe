using System;

namespace Brarovo.Plugin.Delivery.TimeZones
{
    /// <summary>
    /// Часы терминала доставки: текущее время и перевод времени в часовой пояс терминала.
    /// </summary>
    internal sealed class DeliveryTerminalDateTimeProvider
    {
        private readonly TimeZoneInfo timeZone;

        public DeliveryTerminalDateTimeProvider(TimeZoneInfo timeZone)
        {
            if (timeZone == null)
            {
                throw new ArgumentNullException("timeZone");
            }

            this.timeZone = timeZone;
        }

        /// <summary>
        /// Создаёт часы по идентификатору часового пояса; null, если такого пояса в системе нет.
        /// </summary>
        public static DeliveryTerminalDateTimeProvider Create(string timeZoneId)
        {
            try
            {
                return new DeliveryTerminalDateTimeProvider(TimeZoneInfo.FindSystemTimeZoneById(timeZoneId));
            }
            catch (TimeZoneNotFoundException)
            {
                return null;
            }
            catch (InvalidTimeZoneException)
            {
                return null;
            }
        }

        /// <summary>
        /// Текущее время терминала.
        /// </summary>
        public DateTimeOffset Now
        {
            get { return TimeZoneInfo.ConvertTime(DateTimeOffset.UtcNow, timeZone); }
        }

        /// <summary>
        /// Время без указания пояса считается временем терминала; время UTC или местное переводится в пояс терминала.
        /// </summary>
        public DateTimeOffset ConvertTime(DateTime dateTime)
        {
            if (dateTime.Kind == DateTimeKind.Unspecified)
            {
                return new DateTimeOffset(dateTime, timeZone.GetUtcOffset(dateTime));
            }

            return TimeZoneInfo.ConvertTime(new DateTimeOffset(dateTime), timeZone);
        }

        /// <summary>
        /// Тот же момент времени в поясе терминала.
        /// </summary>
        public DateTimeOffset ConvertTime(DateTimeOffset dateTime)
        {
            return TimeZoneInfo.ConvertTime(dateTime, timeZone);
        }
    }
}
