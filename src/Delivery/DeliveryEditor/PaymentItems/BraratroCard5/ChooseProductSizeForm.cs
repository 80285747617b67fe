/*
 * Offers a choice among a product's sizes. The model preselects the size that its scale marks as
 * default, or else the first size. The form binds the lookup list and the chosen value to that
 * model.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using DevExpress.XtraEditors;
using Brarovo.Data;


namespace Brarovo.Plugin.Delivery.Delivery.DeliveryEditor.PaymentItems.BraratroCard5
{
    internal partial class ChooseProductSizeForm : XtraForm
    {
        public ChooseProductSizeForm(ChooseProductSizeModel model)
        {
            InitializeComponent();
            // Replaces the design-time model type with the live instance, so the bindings read
            // AvailableSizes and write SelectedSize.
            bindingSource.DataSource = model;
        }
    }

    internal sealed class ChooseProductSizeModel
    {
        public ChooseProductSizeModel(IList<ProductSize> availableSizes)
        {
            var defaultSize = availableSizes.FirstOrDefault(s => Equals(s.ProductScale.DefaultProductSize, s));
            // An empty list makes First throw InvalidOperationException.
            SelectedSize = defaultSize ?? availableSizes.First();
            AvailableSizes = new BindingList<ProductSize>(availableSizes);
        }

        public BindingList<ProductSize> AvailableSizes { get; }

        public ProductSize SelectedSize { get; set; }
    }
}
