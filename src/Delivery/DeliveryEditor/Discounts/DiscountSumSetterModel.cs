/*
 * Holds the sum the user types in the discount-sum dialog, starting at 1, and reports no
 * validation errors.
 */
using DevExpress.XtraEditors.DXErrorProvider;
using Brarovo.UI.Common.EditRecords;

namespace Brarovo.Plugin.Delivery.Delivery.DeliveryEditor.Discounts {
    internal sealed class DiscountSumSetterModel : EditRecord {
        public decimal DiscountSum { get; set; }

        public DiscountSumSetterModel() {
            DiscountSum = 1;
        }

        public override void GetPropertyError(string propertyName, ErrorInfo info) {
        }
    }
}
