/*
 * Read-only display row for a discount already applied to the order; its name, sum and percentage
 * text all come from the base model.
 */
using Brarovo.Plugin.Delivery.Discounts;

namespace Brarovo.Plugin.Delivery.Delivery.DeliveryEditor.Discounts {

    internal sealed class SelectedDiscountItemModel : BaseDiscountItemModel {
        public SelectedDiscountItemModel(AppliedDiscountItem appliedDiscountItem, decimal orderSum)
            : base(appliedDiscountItem, orderSum) {
        }
    }
}
