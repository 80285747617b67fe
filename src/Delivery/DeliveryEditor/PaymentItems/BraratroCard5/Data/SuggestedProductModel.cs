/*
 * Editable row for a suggested product, holding a price and an amount that start at the given
 * price and at zero. Changing either value raises change notifications for itself and for Sum,
 * because Sum is computed on each read as Amount times Price. For example, Amount 2 and Price 150
 * give a Sum of 300.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using DevExpress.XtraEditors.DXErrorProvider;
using Brarovo.Data;
using Brarovo.UI.Common.EditRecords;

namespace Brarovo.Plugin.Delivery.Delivery.DeliveryEditor.PaymentItems.BraratroCard5.Data
{
    internal sealed class SuggestedProductModel : EditRecord
    {
        private readonly Product product;
        private decimal price;
        private decimal amount;

        public SuggestedProductModel(Product product, decimal price)
        {
            // A null product is rejected up front because Name reads Product.DisplayName.
            if (product == null)
            {
                throw new ArgumentNullException(nameof(product));
            }
            this.product = product;
            this.price = price;
            this.amount = default(decimal);
        }
        public Product Product => product;

        public decimal Price
        {
            get { return price; }
            set
            {
                price = value;
                Changed("Price");
                Changed("Sum");
            }
        }

        public decimal Amount
        {
            get { return amount; }
            set
            {
                amount = value;
                Changed("Amount");
                Changed("Sum");
            }
        }

        public string Name => Product.DisplayName;

        public decimal Sum => Amount*Price;

        [SuppressMessage("ReSharper", "ParameterHidesMember")]
        public override void GetPropertyError(string propertyName, ErrorInfo info)
        {
        }
    }
}
