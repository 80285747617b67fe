// Stand-in for the back-office host's delivery-terminal entities (Brarovo.Data): terminals, protocol features, exchange state, workload.
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Brarovo.Data
{
    /// <summary>A restaurant's front terminal that takes delivery orders.</summary>
    public class DeliveryTerminal : NamedEntity
    {
        /// <summary>Raised by the server each time it stores the terminal.</summary>
        public int Revision { get; set; }

        public string DisplayName => Name;

        /// <summary>Whether the terminal is registered (active) for delivery.</summary>
        public bool Registered { get; set; }

        /// <summary>The department (restaurant) the terminal belongs to; its price lists apply.</summary>
        public Guid? DepartmentEntityId { get; set; }

        public Conception Conception { get; set; }

        public ClientPriceCategory ClientPriceCategory { get; set; }

        public DeliveryTerminalTimeZone TimeZoneInfo { get; set; }

        public DeliveryTerminalSettings TerminalSettings { get; set; } = new DeliveryTerminalSettings();

        /// <summary>The plug-in protocol features the terminal's software supports (their names).</summary>
        public List<DeliveryPluginProtocol> SupportedProtocols { get; set; } = new List<DeliveryPluginProtocol>();

        public bool IsProtocolSupported(DeliveryPluginProtocol protocol) => SupportedProtocols.Contains(protocol);
    }

    /// <summary>The time zone a terminal works in.</summary>
    public class DeliveryTerminalTimeZone
    {
        /// <summary>The Windows id of the zone (e.g. "Russian Standard Time").</summary>
        public string WindowsId { get; set; }
    }

    /// <summary>A terminal's delivery settings.</summary>
    public class DeliveryTerminalSettings
    {
        /// <summary>How long a pickup order takes to prepare, where the terminal says.</summary>
        public int? AverageDeliverySelfServiceProcessingTimeInMinutes { get; set; }
    }

    /// <summary>A feature of the plug-in protocol that a terminal's software may support.</summary>
    [JsonConverter(typeof(NamedConstantJsonConverter))]
    public sealed class DeliveryPluginProtocol : NamedConstant
    {
        private DeliveryPluginProtocol(string name) : base(name) { }

        public static readonly DeliveryPluginProtocol BRARATRO_CARD_5 = new DeliveryPluginProtocol(nameof(BRARATRO_CARD_5));

        public static readonly DeliveryPluginProtocol BRARATRO_CARD_51 = new DeliveryPluginProtocol(nameof(BRARATRO_CARD_51));

        public static readonly DeliveryPluginProtocol CUSTOMER_CARD_NUMBER_ANY_SYMBOLS = new DeliveryPluginProtocol(nameof(CUSTOMER_CARD_NUMBER_ANY_SYMBOLS));

        public static readonly DeliveryPluginProtocol CUSTOMER_OPINION = new DeliveryPluginProtocol(nameof(CUSTOMER_OPINION));

        public static readonly DeliveryPluginProtocol DELAY_PREDICTION = new DeliveryPluginProtocol(nameof(DELAY_PREDICTION));

        public static readonly DeliveryPluginProtocol DELIVERY_NUMBER_SEQUENT = new DeliveryPluginProtocol(nameof(DELIVERY_NUMBER_SEQUENT));

        public static readonly DeliveryPluginProtocol DELIVERY_ORDER_GUESTS = new DeliveryPluginProtocol(nameof(DELIVERY_ORDER_GUESTS));

        public static readonly DeliveryPluginProtocol EXTERNAL_PAYMENT_SYSTEMS_WRITEOFF_AND_VOUCHER_SUPPORT = new DeliveryPluginProtocol(nameof(EXTERNAL_PAYMENT_SYSTEMS_WRITEOFF_AND_VOUCHER_SUPPORT));

        public static readonly DeliveryPluginProtocol MULTI_DISCOUNTS = new DeliveryPluginProtocol(nameof(MULTI_DISCOUNTS));

        public static readonly DeliveryPluginProtocol NULLABLE_CUSTOMER = new DeliveryPluginProtocol(nameof(NULLABLE_CUSTOMER));

        public static readonly DeliveryPluginProtocol ORDER_TYPE_CHANGE = new DeliveryPluginProtocol(nameof(ORDER_TYPE_CHANGE));

        public static readonly DeliveryPluginProtocol SERVICE_FEE_ROUNDINGS = new DeliveryPluginProtocol(nameof(SERVICE_FEE_ROUNDINGS));

        public static readonly DeliveryPluginProtocol STATUSES_CONFIRMATION_AND_DELIVERED_WITH_CLOSED_SPLIT = new DeliveryPluginProtocol(nameof(STATUSES_CONFIRMATION_AND_DELIVERED_WITH_CLOSED_SPLIT));

        public static readonly DeliveryPluginProtocol UAE_ADDRESSING_SYSTEM = new DeliveryPluginProtocol(nameof(UAE_ADDRESSING_SYSTEM));

        public static readonly DeliveryPluginProtocol UAE_ADDRESSING_SYSTEM_INCREASE_DETAILS_LENGTH = new DeliveryPluginProtocol(nameof(UAE_ADDRESSING_SYSTEM_INCREASE_DETAILS_LENGTH));
    }

    /// <summary>How far a terminal has taken over the orders: the order revision it has seen.</summary>
    public class DeliveryTerminalExchangeState : Entity
    {
        public Guid DeliveryTerminalId { get; set; }

        /// <summary>Raised by the server each time it stores the state.</summary>
        public int Revision { get; set; }

        /// <summary>The highest order revision the terminal has received.</summary>
        public int KnownRevision { get; set; }
    }

    /// <summary>How busy a terminal's kitchen and couriers are right now.</summary>
    public class DeliveryTerminalWorkload
    {
        /// <summary>Whether the kitchen is in its peak hours (peak cooking times apply).</summary>
        public bool IsTimePeak { get; set; }

        public List<CourierWorkload> CourierWorkload { get; set; } = new List<CourierWorkload>();
    }

    /// <summary>The deliveries a courier has on hand.</summary>
    public class CourierWorkload
    {
        public User Courier { get; set; }

        public int DeliveriesCount { get; set; }
    }
}
