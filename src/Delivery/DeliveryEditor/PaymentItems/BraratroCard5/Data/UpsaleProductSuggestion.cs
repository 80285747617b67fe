/*
 * Suggestion to add a product to the order. Its display text is built from a resource format with
 * the product's local name and its price, while the separate suggestion text is kept exactly as
 * given.
 */
using System;
using System.Diagnostics;
using Brarovo.Data;
using Brarovo.Framework.Common.Currency;
using Brarovo.Plugin.Delivery.Delivery.DeliveryEditor.OrderRecords;
using Brarovo.Plugin.Delivery.Properties;

namespace Brarovo.Plugin.Delivery.Delivery.DeliveryEditor.PaymentItems.BraratroCard5.Data
{
    [DebuggerDisplay("{Text}")]
    internal class UpsaleProductSuggestion : DynamicSuggestion
    {
        public Product Product { get; }
        
        public String SuggestionText { get; }
        
        public UpsaleProductSuggestion(Product product, decimal productPrice, string suggestionText) : 
            base(string.Format(Resources.DynamicSuggestionUpsale, product.NameLocal, CurrencyHelper.MoneyToString(productPrice)))
        {
            this.Product = product;
            SuggestionText = suggestionText;
        }

        /// <summary>
        /// Through the controller, adds a new order item record for the product to the order,
        /// attributed to the order's first person.
        /// </summary>
        public override void Select(DeliveryEditController controller, DeliveryOrderEditRecord order)
        {
            var person = order.ItemRecords.GetFirstPerson();
            controller.AddDeliveryOrderItem(order, new OrderItemRecord(Product, Decimal.One, string.Empty, person, false, Decimal.Zero, null, false), person);
        }
    }
}
