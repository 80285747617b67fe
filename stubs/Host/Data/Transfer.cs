// Stand-in for the back-office host's server request and response objects (Brarovo.Data): loading by revision, save results, prices.
using System;
using System.Collections.Generic;

namespace Brarovo.Data
{
    /// <summary>
    /// Asks the server for what changed after the revisions the client knows: customers, streets,
    /// terminals, terminal exchange states, stop list and (optionally) orders of a period.
    /// A null (or -1) revision means "everything".
    /// </summary>
    public class DeliveryOrdersBrdDataLoadingRequest
    {
        public DeliveryOrdersBrdDataLoadingRequest() { }

        public DeliveryOrdersBrdDataLoadingRequest(
            int? citiesRevision,
            int? customersRevision,
            int? regionsRevision,
            int? streetsRevision,
            DeliveryOrdersLoadingRequest deliveryOrdersLoadingRequest,
            int? deliveryTerminalsRevision,
            int? deliveryTerminalsExchangeStatesRevision,
            int? deliveryStopListItemsRevision)
        {
            CitiesRevision = citiesRevision;
            CustomersRevision = customersRevision;
            RegionsRevision = regionsRevision;
            StreetsRevision = streetsRevision;
            DeliveryOrdersLoadingRequest = deliveryOrdersLoadingRequest;
            DeliveryTerminalsRevision = deliveryTerminalsRevision;
            DeliveryTerminalsExchangeStatesRevision = deliveryTerminalsExchangeStatesRevision;
            DeliveryStopListItemsRevision = deliveryStopListItemsRevision;
        }

        public int? CitiesRevision { get; set; }

        public int? CustomersRevision { get; set; }

        public int? RegionsRevision { get; set; }

        public int? StreetsRevision { get; set; }

        public DeliveryOrdersLoadingRequest DeliveryOrdersLoadingRequest { get; set; }

        public int? DeliveryTerminalsRevision { get; set; }

        public int? DeliveryTerminalsExchangeStatesRevision { get; set; }

        public int? DeliveryStopListItemsRevision { get; set; }
    }

    /// <summary>Asks for the orders of a delivery-date period changed after a revision (-1: all).</summary>
    public class DeliveryOrdersLoadingRequest
    {
        public DeliveryOrdersLoadingRequest() { }

        public DeliveryOrdersLoadingRequest(DateTime dateFrom, DateTime dateTo, int knownRevision)
        {
            DateFrom = dateFrom;
            DateTo = dateTo;
            KnownRevision = knownRevision;
        }

        public DateTime DateFrom { get; set; }

        public DateTime DateTo { get; set; }

        public int KnownRevision { get; set; }
    }

    /// <summary>The server's answer to a <see cref="DeliveryOrdersBrdDataLoadingRequest"/>.</summary>
    public class DeliveryOrdersBrdDataLoadingResponse
    {
        public DeliveryOrdersLoadingResponse DeliveryOrdersLoadingResponse { get; set; } = new DeliveryOrdersLoadingResponse();

        public List<Customer> Customers { get; set; } = new List<Customer>();

        public int CustomersRevision { get; set; }

        public List<Street> Streets { get; set; } = new List<Street>();

        public int StreetsRevision { get; set; }

        public List<DeliveryTerminal> DeliveryTerminals { get; set; } = new List<DeliveryTerminal>();

        public List<DeliveryTerminalExchangeState> DeliveryTerminalsExchangeStates { get; set; } = new List<DeliveryTerminalExchangeState>();

        public List<DeliveryStopListItem> DeliveryStopListItems { get; set; } = new List<DeliveryStopListItem>();
    }

    /// <summary>The orders part of a loading response.</summary>
    public class DeliveryOrdersLoadingResponse
    {
        public List<DeliveryOrder> DeliveryOrders { get; set; } = new List<DeliveryOrder>();

        /// <summary>Orders whose last save clashed with a change made elsewhere.</summary>
        public List<DeliveryOrder> ConflictedOrders { get; set; } = new List<DeliveryOrder>();
    }

    /// <summary>The server's answer to saving (or cancelling, or moving) an order.</summary>
    public class DeliveryOrderSaveResult
    {
        /// <summary>The order had been changed elsewhere since the revision the client sent.</summary>
        public bool HasConflict { get; set; }

        public string ConflictMessage { get; set; }
    }

    /// <summary>One of a customer's favourite dishes, with how much of it (and its modifiers) was ordered.</summary>
    public class CustomerPreferredDishesItemResult
    {
        public PreferredDishesItem PreferredDishesItem { get; set; }

        public PreferredDishesItemValues PreferredDishesItemValues { get; set; } = new PreferredDishesItemValues();
    }

    /// <summary>A dish (or a modifier of it) of the favourites, as last ordered.</summary>
    public class PreferredDishesItem
    {
        /// <summary>For a modifier: the group it was chosen from.</summary>
        public ProductGroup ProductGroup { get; set; }

        public Guid? Id { get; set; }

        public Product Product { get; set; }

        public ProductSize ProductSize { get; set; }

        public decimal? Amount { get; set; }

        public List<PreferredDishesItem> Modifiers { get; set; } = new List<PreferredDishesItem>();
    }

    /// <summary>The totals of a favourite dish over the customer's orders.</summary>
    public class PreferredDishesItemValues
    {
        public decimal? TotalAmount { get; set; }

        public decimal? TotalSum { get; set; }

        public List<ProductAmount> ModifiersTotalAmount { get; set; } = new List<ProductAmount>();
    }

    /// <summary>An amount of a product.</summary>
    public class ProductAmount
    {
        public Product Product { get; set; }

        public decimal Value { get; set; }
    }

    public enum PriceListUpdateType
    {
        /// <summary>The whole price list of the day.</summary>
        Full,

        /// <summary>What changed after the revision the client knows.</summary>
        Partial,
    }

    /// <summary>The server's answer to a price-list request: the prices of a day, whole or changed.</summary>
    public class PriceListUpdateDto
    {
        public DateTime? TargetDay { get; set; }

        public PriceListUpdateType UpdateType { get; set; }

        /// <summary>The price-list revision the answer brings the client to.</summary>
        public int RevisionTo { get; set; }

        public Dictionary<PriceListItemKey, PriceListItemDto> CurrentPrices { get; set; } = new Dictionary<PriceListItemKey, PriceListItemDto>();

        public Dictionary<PriceListItemKey, PriceListItemDto> ExpiredPrices { get; set; } = new Dictionary<PriceListItemKey, PriceListItemDto>();

        public List<Guid> DeletedItemIds { get; set; } = new List<Guid>();

        /// <summary>The change documents (with their schedules) the prices come from, by id.</summary>
        public Dictionary<Guid, TreeMenuChangeDocumentHeaderDto> Documents { get; set; } = new Dictionary<Guid, TreeMenuChangeDocumentHeaderDto>();
    }

    /// <summary>Where a courier on shift has been, and the orders on hand.</summary>
    public class DeliveryCourierLocationsPackage
    {
        public User Courier { get; set; }

        /// <summary>When the courier's shift (or trip) began, if known.</summary>
        public DateTime? StartTime { get; set; }

        /// <summary>The courier's track, oldest point first.</summary>
        public List<CourierLocation> Locations { get; set; } = new List<CourierLocation>();

        public List<DeliveryOrder> Orders { get; set; } = new List<DeliveryOrder>();
    }

    /// <summary>A point of a courier's track.</summary>
    public class CourierLocation
    {
        public double Latitude { get; set; }

        public double Longitude { get; set; }

        /// <summary>When the courier was there.</summary>
        public DateTime Date { get; set; }

        /// <summary>How precise the point is, in metres.</summary>
        public int Accuracy { get; set; }
    }

    /// <summary>Whether the couriers' demo mode is on, and for which couriers.</summary>
    public class DeliveryCourierDemoInfo
    {
        public bool? DemoModeIsEnabled { get; set; }

        public List<User> Couriers { get; set; } = new List<User>();
    }
}
