// Stand-in for the back-office host's delivery-restriction contracts
// (Brarovo.Common.Services.DeliveryServices.Restrictions): restriction items, the service types a
// delivery setup allows, an order's geographic location, and the answer of a terminal search by address
// (DeliveryRestrictionsResponse with its allowed items).
using System;
using System.Collections.Generic;

namespace Brarovo.Common.Services.DeliveryServices.Restrictions
{
    public interface IDeliveryRestrictionItem
    {
        string Zone { get; }

        int Priority { get; }

        /// <summary>The product added as the delivery cost for the zone, if any.</summary>
        Guid? DeliveryServiceProductId { get; }
    }

    /// <summary>A restriction rule that lets an order be delivered, with the terminal and the duration it gets.</summary>
    public sealed class AllowedDeliveryRestrictionItem : IDeliveryRestrictionItem
    {
        public string Zone { get; set; }

        public int Priority { get; set; }

        public Guid? DeliveryServiceProductId { get; set; }

        public Guid? DeliveryTerminalId { get; set; }

        /// <summary>How long delivery takes from this terminal.</summary>
        public long DeliveryDurationInMinutes { get; set; }
    }

    /// <summary>Which rules (terminals) may deliver an order, best first; or why none may.</summary>
    public sealed class DeliveryRestrictionsResponse
    {
        public DeliveryRestrictionsResponse(IEnumerable<AllowedDeliveryRestrictionItem> allowedItems)
        {
            AllowedItems = new List<AllowedDeliveryRestrictionItem>(allowedItems);
            IsAllowed = true;
        }

        public DeliveryRestrictionsResponse(string rejectCause)
        {
            AllowedItems = new List<AllowedDeliveryRestrictionItem>();
            RejectCause = rejectCause;
        }

        public bool IsAllowed { get; }

        /// <summary>Why no terminal may deliver the order; null where one may.</summary>
        public string RejectCause { get; }

        public IReadOnlyList<AllowedDeliveryRestrictionItem> AllowedItems { get; }
    }

    /// <summary>Which kinds of delivery the call centre takes.</summary>
    public enum DeliverySettingsServiceType
    {
        COURIER_AND_SELF_SERVICE,
        SELF_SERVICE_ONLY,
    }

    /// <summary>Where an order's address lies.</summary>
    public sealed class OrderLocation
    {
        public OrderLocation(double latitude, double longitude)
        {
            Latitude = latitude;
            Longitude = longitude;
        }

        public double Latitude { get; }

        public double Longitude { get; }
    }
}
