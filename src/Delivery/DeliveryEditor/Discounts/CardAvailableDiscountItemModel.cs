/*
 * Extends the selectable discount so that a discount card number is also asked for before
 * selection. Its check runs the base checks, then opens the card number editor and keeps the
 * resulting card item in a field. GetNewDiscountItem returns that field when the base selection
 * logic builds the item, and cancelling the editor refuses the selection.
 */
using Brarovo.Data;
using Brarovo.Plugin.Delivery.Discounts;

namespace Brarovo.Plugin.Delivery.Delivery.DeliveryEditor.Discounts {

    internal sealed class CardAvailableDiscountItemModel : AvailableDiscountItemModel {
        private readonly string predefinedCardNumber;
        private CardDiscountItem discountItem;

        public CardAvailableDiscountItemModel(AppliedDiscountItem appliedDiscountItem, decimal orderSum, string predefinedCardNumber)
            : base(appliedDiscountItem, orderSum) {
            this.predefinedCardNumber = predefinedCardNumber;
        }

        protected override bool CanSelectDiscountItem(bool newValueSelected) {
            if (Selected == newValueSelected) {
                return true;
            }

            if (!newValueSelected) {
                return true;
            }

            // Passing true runs the base selection checks, including the minimum order sum and a
            // possible flexible-sum dialog.
            if (!base.CanSelectDiscountItem(true)) {
                return false;
            }

            discountItem = GetCardDiscountInfo(AppliedDiscountItem.Discount.DiscountCardType);

            return discountItem != null;
        }

        protected override SimpleDiscountItem GetNewDiscountItem() {
            // Returns the item captured by the last successful CanSelectDiscountItem.
            return discountItem;
        }

        private CardDiscountItem GetCardDiscountInfo(DiscountCardType discountType) {
            var model = new DiscountCardNumberEntryModel(predefinedCardNumber, discountType);
            using (var editor = new DiscountCardNumberEditor(model)) {
                editor.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
                if (editor.ShowDialog() == System.Windows.Forms.DialogResult.OK) {
                    // The editor closes with OK only after its validation passes, so a missing
                    // card at this point is treated as an invalid state.
                    if (model.FoundCard == null)
                        throw new System.InvalidOperationException("FounCard must be not null.");

                    // The item uses the found card's own type, which may differ from this row's
                    // card type when the user confirmed the mismatch in the editor.
                    return new CardDiscountItem(model.FoundCard.Type, model.FoundCard, model.CardNumber);
                }
                return null;
            }
        }
    }
}
