/*
 * Shows one available discount as a check box and a sum label, both bound to the given model, with
 * the check box running the model's select command.
 */
using System.Windows.Forms;
using Brarovo.UI.Common.Controls;

namespace Brarovo.Plugin.Delivery.Delivery.DeliveryEditor.Discounts
{
    internal partial class AvailableDiscountControl : UserControl
    {
        public AvailableDiscountControl(IAvailableDiscountItemModel model)
        {
            InitializeComponent();

            // Swaps the design-time item type for the live model, so the check box reads and
            // writes Selected and the label shows DiscountSumString.
            bindingSource.DataSource = model;
            discountCheck.Command = model.SelectDiscountCommand;
        }
    }
}
