/*
 * Holds, for one delivery terminal, its id and name, an order count and a list of product entries.
 * Each entry has a name, an exclusion flag and an optional remaining amount.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using Brarovo.Data;

namespace Brarovo.Plugin.Delivery.Delivery
{
    /// <summary>
    /// Suppresses the analyzer warning about types that are never instantiated.
    /// </summary>
    [SuppressMessage("Microsoft.Performance", "CA1812:Avoid uninstantiated internal classes", Justification = "It's entity")]
    public sealed class DeliveryTerminalMapInfo
    {
        public Guid TerminalId { get; private set; }
        
        public string TerminalName { get; private set; }

        public int OrdersCount { get; private set; }

        public IReadOnlyCollection<ProductInfo> Products { get; private set; }

        /// <summary>
        /// The terminal's Id and Name are copied when the object is built, so later changes to the
        /// DeliveryTerminal are not reflected here. The products collection is kept as passed in,
        /// not copied.
        /// </summary>
        public DeliveryTerminalMapInfo(DeliveryTerminal deliveryTerminal, int ordersCount, IReadOnlyCollection<ProductInfo> products)
        {
            if (deliveryTerminal == null)
            {
                throw new ArgumentNullException("deliveryTerminal");
            }

            if (products == null)
            {
                throw new ArgumentNullException("products");
            }

            TerminalId = deliveryTerminal.Id;
            TerminalName = deliveryTerminal.Name;
            OrdersCount = ordersCount;
            Products = products;
        }

        /// <summary>
        /// No values are validated: the name may be null, and a null RemainingAmount means no
        /// amount was given.
        /// </summary>
        public sealed class ProductInfo
        {
            public string ProductName { get; private set; }

            public bool Excluded { get; private set; }

            public decimal? RemainingAmount { get; private set; }

            public ProductInfo(string productName, bool excluded, decimal? remainingAmount)
            {
                ProductName = productName;
                Excluded = excluded;
                RemainingAmount = remainingAmount;
            }
        }
    }
}
