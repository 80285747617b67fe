/*
 * Immutable pair of a delivery terminal and a product with value equality. Two instances are equal
 * when both parts are equal, and the hash combines the hashes of both parts.
 */
using System;
using Brarovo.Data;

namespace Brarovo.Plugin.Delivery.DeliveryStopList
{
    /// <summary>
    /// Объект, описывающий элемент в стоп-листе
    /// </summary>
    public sealed class DeliveryTerminalProduct
    {
        private readonly Product product;
        private readonly DeliveryTerminal deliveryTerminal;

        public DeliveryTerminalProduct(DeliveryTerminal deliveryTerminal, Product product)
        {
            // Rejecting nulls here lets Equals and GetHashCode call methods on both fields without
            // checks.
            if (deliveryTerminal == null)
                throw new ArgumentNullException(nameof(deliveryTerminal));
            if (product == null)
                throw new ArgumentNullException(nameof(product));

            this.deliveryTerminal = deliveryTerminal;
            this.product = product;
        }

        public Product Product => product;

        public DeliveryTerminal DeliveryTerminal => deliveryTerminal;

        public bool Equals(DeliveryTerminalProduct other) => 
            product.Equals(other.Product) && deliveryTerminal.Equals(other.DeliveryTerminal);

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            // Objects of any other type are never equal to this one.
            return obj is DeliveryTerminalProduct && Equals((DeliveryTerminalProduct)obj);
        }

        /// <summary>
        /// For example, product hash 2 and terminal hash 5 give (2*17)^5 = 34^5 = 39. unchecked
        /// lets the multiplication wrap instead of throwing in a checked build.
        /// </summary>
        public override int GetHashCode() =>
            unchecked((product.GetHashCode() * 17) ^ deliveryTerminal.GetHashCode());
    }
}
