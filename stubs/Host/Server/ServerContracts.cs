// Stand-in for the back-office server's answers that the host's clients hand to the plug-in (Brarovo.Data).
using System;
using System.Collections.Generic;

namespace Brarovo.Data
{
    /// <summary>An argument the server gets as a copy of the client's object.</summary>
    public sealed class ByValue<T>
    {
        public ByValue(T value)
        {
            Value = value;
        }

        public T Value { get; }
    }

    /// <summary>How long a terminal's deliveries take.</summary>
    public sealed class TerminalDeliveryDuration
    {
        public long? CourierDeliveryDurationInMinutes { get; set; }

        public long? SelfServiceDeliveryDurationInMinutes { get; set; }
    }

    /// <summary>A customer's earlier orders and the dishes they order most.</summary>
    public sealed class CustomerOrdersHistoryResult
    {
        public List<DeliveryOrder> DeliveryOrders { get; set; } = new List<DeliveryOrder>();

        public List<CustomerPreferredDishesItemResult> CustomerPreferredDishes { get; set; } = new List<CustomerPreferredDishesItemResult>();
    }
}

namespace Brarovo.Data
{
    /// <summary>The geocoder's answer for an address: its point, or why there is none.</summary>
    public sealed class GeocodeResult
    {
        public bool Error { get; set; }

        public bool AddressNotFoundError { get; set; }

        public double Latitude { get; set; }

        public double Longitude { get; set; }

        public DeliveryZonePoint ToPoint() => new DeliveryZonePoint { X = Latitude, Y = Longitude };
    }
}
