// Stand-in for the back-office host's price-list transfer objects (Brarovo.Data).
using System;
using System.Collections.Generic;

namespace Brarovo.Data
{
    public struct PriceListItemKey : IEquatable<PriceListItemKey>
    {
        public PriceListItemKey(Guid productId, Guid? sizeId, Guid departmentId, DateTime date)
        {
            ProductId = productId;
            SizeId = sizeId;
            DepartmentId = departmentId;
            Date = date;
        }

        public Guid ProductId { get; }

        public Guid? SizeId { get; }

        public Guid DepartmentId { get; }

        public DateTime Date { get; }

        public bool Equals(PriceListItemKey other) =>
            ProductId == other.ProductId && SizeId == other.SizeId && DepartmentId == other.DepartmentId && Date == other.Date;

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

    public class PeriodScheduleInfo
    {
    }

    public class TreeMenuChangeDocumentHeaderDto
    {
        public PeriodScheduleInfo Schedule { get; set; }
    }
}
