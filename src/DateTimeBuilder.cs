namespace Brarovo.Plugin.Delivery
{
    using System;

    /// <summary>
    ///     Помогает создавать объект даты и времени из объектов даты и времени
    /// </summary>
    internal static class DateTimeBuilder
    {
        /// <summary>
        ///     Создает новый объект класса DateTime на основе объектов провайдеров даты и времени
        /// </summary>
        /// <param name="dateProvider">Провайдер даты</param>
        /// <param name="timeProvider">Провайдер времени</param>
        /// <param name="kind">Представление времени (локальное или UTC)</param>
        /// <returns>Новый созданный объект DateTime</returns>
        public static DateTime Build(DateTime dateProvider, DateTime timeProvider, DateTimeKind kind = DateTimeKind.Unspecified)
        {
            // Only year, month and day come from the first value, and only the time of day down to
            // milliseconds from the second. Sub-millisecond ticks and both inputs' Kind are
            // dropped in favour of the kind argument.
            return new DateTime(
                dateProvider.Year,
                dateProvider.Month,
                dateProvider.Day,
                timeProvider.Hour,
                timeProvider.Minute,
                timeProvider.Second,
                timeProvider.Millisecond,
                kind);
        }
        /// <summary>
        ///     Создает новый объект класса DateTime на основе провайдера даты и провайдера времени
        /// </summary>
        /// <param name="dateProvider">Провайдер даты</param>
        /// <param name="timeProvider">Провайдер времени</param>
        /// <param name="kind">Представление времени (локальное или UTC)</param>
        /// <returns>Новый созданный объект DateTime</returns>
        public static DateTime Build(DateTime dateProvider, TimeSpan timeProvider, DateTimeKind kind = DateTimeKind.Unspecified)
        {
            // Only the TimeSpan components are used, so whole days are lost: 1.02:30 on a date
            // gives 02:30 on that date. A negative span gives negative hours, which DateTime
            // rejects with ArgumentOutOfRangeException.
            return new DateTime(
                dateProvider.Year,
                dateProvider.Month,
                dateProvider.Day,
                timeProvider.Hours,
                timeProvider.Minutes,
                timeProvider.Seconds,
                timeProvider.Milliseconds,
                kind);
        }
    }
}
