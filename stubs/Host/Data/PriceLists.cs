// Stand-in for the back-office host's price-list transfer objects (Brarovo.Data): keys, items, schedules.
using System;
using System.Collections.Generic;
using Brarovo.Framework.Data;

namespace Brarovo.Data
{
    /// <summary>What a price-list item prices: a product (in a size) in a department from a date,
    /// and the change document (with its schedule) it comes from, if any.</summary>
    public struct PriceListItemKey : IEquatable<PriceListItemKey>
    {
        public PriceListItemKey(Product product, ProductSize productSize, DepartmentEntity department, DateTime date, Guid? scheduledDocumentId)
        {
            Product = product;
            ProductSize = productSize;
            Department = department;
            Date = date;
            ScheduledDocumentId = scheduledDocumentId;
        }

        public Product Product { get; }

        public ProductSize ProductSize { get; }

        public DepartmentEntity Department { get; }

        public DateTime Date { get; }

        public Guid? ScheduledDocumentId { get; }

        public Guid ProductId => Product?.Id ?? Guid.Empty;

        public Guid? SizeId => ProductSize?.Id;

        public Guid DepartmentId => Department?.Id ?? Guid.Empty;

        public bool Equals(PriceListItemKey other) =>
            ProductId == other.ProductId && SizeId == other.SizeId && DepartmentId == other.DepartmentId && Date == other.Date
            && ScheduledDocumentId == other.ScheduledDocumentId;

        public override bool Equals(object obj) => obj is PriceListItemKey other && Equals(other);

        public override int GetHashCode() => ProductId.GetHashCode() ^ SizeId.GetHashCode() ^ DepartmentId.GetHashCode() ^ Date.GetHashCode();
    }

    public class PriceListItemDto
    {
        public Guid Id { get; set; }

        public DateTime? DateTo { get; set; }

        public decimal? Price { get; set; }

        public bool Included { get; set; }

        public Dictionary<Guid, decimal> PricesForCategories { get; set; } = new Dictionary<Guid, decimal>();

        public Dictionary<Guid, bool> IncludedForCategories { get; set; } = new Dictionary<Guid, bool>();
    }

    /// <summary>When a price-list change document applies: its periods.</summary>
    public class PeriodScheduleInfo
    {
        public List<SchedulePeriod> Periods { get; set; } = new List<SchedulePeriod>();
    }

    /// <summary>A daily time span on some days of the week. An End of zero means midnight.</summary>
    public class SchedulePeriod
    {
        public List<PeriodDayOfWeek> DaysOfWeek { get; set; } = new List<PeriodDayOfWeek>();

        public TimeSpan Begin { get; set; }

        public TimeSpan End { get; set; }
    }

    /// <summary>A day of the week, Monday first.</summary>
    public enum PeriodDayOfWeek
    {
        MONDAY,
        TUESDAY,
        WEDNESDAY,
        THURSDAY,
        FRIDAY,
        SATURDAY,
        SUNDAY,
    }

    public static class PeriodDayOfWeekExtensions
    {
        public static DayOfWeek ToDayOfWeek(this PeriodDayOfWeek day) => (DayOfWeek)(((int)day + 1) % 7);
    }

    public class TreeMenuChangeDocumentHeaderDto
    {
        public PeriodScheduleInfo Schedule { get; set; }
    }
}
