// Stand-in for the back-office host's well-known values (Brarovo.Data): order and item statuses, service types, groups, product types.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;

namespace Brarovo.Data
{
    /// <summary>
    /// A value out of a fixed set of named instances (the static readonly fields of the class).
    /// JSON holds the name; reading it back gives the very instance, so == compares as the host does.
    /// </summary>
    public abstract class NamedConstant
    {
        protected NamedConstant(string name)
        {
            Name = name;
        }

        public string Name { get; }

        public override string ToString() => Name;

        internal static IEnumerable<T> All<T>() where T : NamedConstant =>
            typeof(T).GetFields(BindingFlags.Public | BindingFlags.Static)
                .Where(f => f.FieldType == typeof(T))
                .Select(f => (T)f.GetValue(null));

        internal static T Parse<T>(string name) where T : NamedConstant =>
            All<T>().FirstOrDefault(v => v.Name == name)
            ?? throw new ArgumentException("Unknown " + typeof(T).Name + ": " + name, nameof(name));
    }

    /// <summary>Writes a <see cref="NamedConstant"/> as its name and reads the named instance back.</summary>
    public sealed class NamedConstantJsonConverter : JsonConverter
    {
        public override bool CanConvert(Type objectType) => typeof(NamedConstant).IsAssignableFrom(objectType);

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            if (reader.TokenType == JsonToken.Null)
            {
                return null;
            }

            var name = (string)reader.Value;
            var parse = typeof(NamedConstant).GetMethod(nameof(NamedConstant.Parse), BindingFlags.NonPublic | BindingFlags.Static)
                .MakeGenericMethod(objectType);
            return parse.Invoke(null, new object[] { name });
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer) =>
            writer.WriteValue(((NamedConstant)value).Name);
    }

    /// <summary>The life cycle of a delivery order, in order of progress.</summary>
    [JsonConverter(typeof(NamedConstantJsonConverter))]
    public sealed class DeliveryStatus : NamedConstant
    {
        private DeliveryStatus(string name) : base(name) { }

        public static readonly DeliveryStatus UNCONFIRMED = new DeliveryStatus(nameof(UNCONFIRMED));

        public static readonly DeliveryStatus NEW = new DeliveryStatus(nameof(NEW));

        public static readonly DeliveryStatus WAITING = new DeliveryStatus(nameof(WAITING));

        public static readonly DeliveryStatus ON_WAY = new DeliveryStatus(nameof(ON_WAY));

        public static readonly DeliveryStatus DELIVERED = new DeliveryStatus(nameof(DELIVERED));

        public static readonly DeliveryStatus CLOSED = new DeliveryStatus(nameof(CLOSED));

        public static readonly DeliveryStatus CANCELLED = new DeliveryStatus(nameof(CANCELLED));
    }

    /// <summary>How an order reaches the guest.</summary>
    [JsonConverter(typeof(NamedConstantJsonConverter))]
    public sealed class OrderServiceType : NamedConstant
    {
        private OrderServiceType(string name) : base(name) { }

        public static readonly OrderServiceType DELIVERY_BY_COURIER = new OrderServiceType(nameof(DELIVERY_BY_COURIER));

        public static readonly OrderServiceType DELIVERY_PICKUP = new OrderServiceType(nameof(DELIVERY_PICKUP));
    }

    /// <summary>The kitchen's progress on an order item.</summary>
    [JsonConverter(typeof(NamedConstantJsonConverter))]
    public sealed class DeliveryOrderItemStatus : NamedConstant
    {
        private DeliveryOrderItemStatus(string name) : base(name) { }

        public static readonly DeliveryOrderItemStatus NOT_READY = new DeliveryOrderItemStatus(nameof(NOT_READY));

        public static readonly DeliveryOrderItemStatus COOKING = new DeliveryOrderItemStatus(nameof(COOKING));

        public static readonly DeliveryOrderItemStatus READY = new DeliveryOrderItemStatus(nameof(READY));
    }

    /// <summary>Whether an order item has gone to the kitchen (its ticket printed).</summary>
    public static class SessionOrderItemPreparationStatus
    {
        /// <summary>The kitchen has not taken the item yet, so its ticket is not printed.</summary>
        public static readonly DeliveryOrderItemStatus NotPrinted = DeliveryOrderItemStatus.NOT_READY;
    }

    /// <summary>The kitchen's status of an order item as the move of an order sees it.</summary>
    public static class KitchenStatus
    {
        /// <summary>The kitchen has not taken the item yet.</summary>
        public static readonly DeliveryOrderItemStatus NONE = DeliveryOrderItemStatus.NOT_READY;
    }

    /// <summary>What a survey question asks about.</summary>
    [JsonConverter(typeof(NamedConstantJsonConverter))]
    public sealed class SurveyType : NamedConstant
    {
        private SurveyType(string name) : base(name) { }

        public static readonly SurveyType COURIER = new SurveyType(nameof(COURIER));

        public static readonly SurveyType DELIVERY_OPERATOR = new SurveyType(nameof(DELIVERY_OPERATOR));

        public static readonly SurveyType DELIVERY_FOOD = new SurveyType(nameof(DELIVERY_FOOD));

        public static readonly IReadOnlyList<SurveyType> VALUES = new[] { COURIER, DELIVERY_OPERATOR, DELIVERY_FOOD };

        /// <summary>The id of the resource holding the type's name.</summary>
        public string NameResId => "SurveyType_" + Name;
    }

    /// <summary>The group a payment type belongs to.</summary>
    [JsonConverter(typeof(NamedConstantJsonConverter))]
    public sealed class PaymentGroup : NamedConstant
    {
        private PaymentGroup(string name) : base(name) { }

        public static readonly PaymentGroup CASH = new PaymentGroup(nameof(CASH));

        public static readonly PaymentGroup CARD = new PaymentGroup(nameof(CARD));

        public static readonly PaymentGroup WRITEOFF = new PaymentGroup(nameof(WRITEOFF));
    }

    /// <summary>How a discount card type sets its sum.</summary>
    [JsonConverter(typeof(NamedConstantJsonConverter))]
    public sealed class DiscountCardMode : NamedConstant
    {
        private DiscountCardMode(string name) : base(name) { }

        public static readonly DiscountCardMode FIXED_SUM = new DiscountCardMode(nameof(FIXED_SUM));

        public static readonly DiscountCardMode FLEXIBLE_SUM = new DiscountCardMode(nameof(FLEXIBLE_SUM));
    }

    /// <summary>The kind of a product.</summary>
    [JsonConverter(typeof(NamedConstantJsonConverter))]
    public sealed class ProductType : NamedConstant
    {
        private ProductType(string name) : base(name) { }

        public static readonly ProductType DISH = new ProductType(nameof(DISH));

        public static readonly ProductType GOODS = new ProductType(nameof(GOODS));

        public static readonly ProductType PREPARED = new ProductType(nameof(PREPARED));

        public static readonly ProductType MODIFIER = new ProductType(nameof(MODIFIER));

        public static readonly ProductType SERVICE = new ProductType(nameof(SERVICE));

        public static readonly ProductType RATE = new ProductType(nameof(RATE));
    }
}
