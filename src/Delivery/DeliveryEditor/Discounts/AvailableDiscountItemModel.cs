/*
 * Models one discount the user can tick in the delivery editor, turning a tick into a discount
 * item that is handed to listeners. The select command first asks CanSelectDiscountItem, which may
 * refuse, show a warning or open a sum dialog. DiscountItemSelected then flips Selected and raises
 * DiscountSelected with a new item or DiscountDeselected with the applied one. A sum typed into
 * the dialog is kept in userSum between the check and the selection and applied to the new item.
 * Subclasses can change both the check and the item that is built.
 */
using System;
using System.Windows.Forms;
using DevExpress.XtraEditors.DXErrorProvider;
using Brarovo.Data;
using Brarovo.Framework.Common;
using Brarovo.Framework.Common.Currency;
using Brarovo.Plugin.Delivery.Discounts;
using Brarovo.Plugin.Delivery.Properties;
using Brarovo.UI.Common.Controls.MVVM;
using Brarovo.UI.Common.Helpers;

namespace Brarovo.Plugin.Delivery.Delivery.DeliveryEditor.Discounts {

    internal class AvailableDiscountItemModel : BaseDiscountItemModel, IAvailableDiscountItemModel {
        private bool selected;
        private readonly Command<bool> selectDiscountCommand;
        /// <summary>
        /// Sum entered in the flexible-sum dialog during CanSelectDiscountItem;
        /// DiscountItemSelected applies it to the new item when it is not null.
        /// </summary>
        private decimal? userSum;

        /// <summary>
        /// Both events start with an empty handler, so raising them with no subscriber does not
        /// throw.
        /// </summary>
        public event Action<BaseDiscountItem> DiscountSelected = _ => { };

        public event Action<AppliedDiscountItem> DiscountDeselected = _ => { };

        public AvailableDiscountItemModel(AppliedDiscountItem appliedDiscountItem, decimal orderSum)
            : base(appliedDiscountItem, orderSum) {
            // The command runs DiscountItemSelected with CanSelectDiscountItem as its guard, and
            // both receive the requested selected state.
            selectDiscountCommand = new Command<bool>(DiscountItemSelected, CanSelectDiscountItem);
        }

        public bool Selected {
            get { return selected; }
            set {
                // An equal value returns early, so no change notification is raised when nothing
                // changes.
                if (selected == value) {
                    return;
                }
                selected = value;
                Changed("Selected");
            }
        }

        public Command SelectDiscountCommand {
            get { return selectDiscountCommand; }
        }

        /// <summary>
        /// Decides whether the requested state may be taken; besides answering, it can show a
        /// message box and open the sum dialog, so a call can involve the user.
        /// </summary>
        protected virtual bool CanSelectDiscountItem(bool newValueSelected) {
            if (Selected == newValueSelected) {
                return true;
            }

            // Deselecting is always allowed; the checks below apply only to selecting.
            if (!newValueSelected) {
                return true;
            }

            // Without a card type no item can be built, so selection is refused.
            if (AppliedDiscountItem.Discount.DiscountCardType == null) {
                return false;
            }

            var minOrderSum = AppliedDiscountItem.Discount.DiscountCardType.MinOrderSum;
            // MinOrderSum is nullable, and a lifted comparison with null is false, so a missing
            // minimum never blocks; for example, a minimum of 500 on an order of 300 shows the
            // warning and refuses.
            if (minOrderSum > OrderSum) {
                GuiUtil.ShowErrorMessage(MainFormInstance.MainForm, String.Format(Resources.MinOrderSumRestrictionWarning,
                                                                             CurrencyHelper.MoneyToString(
                                                                                 AppliedDiscountItem.Discount.DiscountCardType.MinOrderSum.GetValueOrDefault())));
                return false;
            }

            // For flexible sums the user types the amount now; cancelling the dialog yields null,
            // which refuses the selection.
            if (AppliedDiscountItem.Discount.DiscountCardType.Mode == DiscountCardMode.FLEXIBLE_SUM) {
                userSum = GetFlixibleSumDiscountInfo(AppliedDiscountItem.Discount.DiscountCardType.IsDiscount);
                if (userSum == null)
                    return false;
            }

            return true;
        }

        private void DiscountItemSelected(bool newValueSelected) {
            if (Selected == newValueSelected) {
                return;
            }

            // Selected is updated before the events are raised, so handlers see the new state.
            Selected = newValueSelected;

            if (newValueSelected) {
                var discountItem = GetNewDiscountItem();

                // Set only when a flexible-sum dialog was confirmed, and it overrides the item's
                // own sum.
                if (userSum != null)
                    discountItem.SetSum(userSum.Value);

                DiscountSelected(discountItem);
            } else {
                DiscountDeselected(AppliedDiscountItem);
            }
        }

        protected virtual SimpleDiscountItem GetNewDiscountItem() {
            return new SimpleDiscountItem(AppliedDiscountItem.Discount.DiscountCardType);
        }

        /// <summary>
        /// Shows the sum dialog modally and disposes it afterwards. It returns the entered sum,
        /// negated when the card type is not a discount (100 for a surcharge becomes -100), or null
        /// on any result other than OK.
        /// </summary>
        private static decimal? GetFlixibleSumDiscountInfo(bool isDiscount) {
            var model = new DiscountSumSetterModel();
            using (var control = new DiscountSumSetterControl(model)) {
                control.StartPosition = FormStartPosition.CenterScreen;
                control.Text = isDiscount ? Resources.DiscountSum : Resources.IncreaseSum;

                if (control.ShowDialog() == DialogResult.OK) {
                    var sum = model.DiscountSum;
                    return isDiscount ? sum : -sum;
                }

                return null;
            }
        }

        /// <summary>
        /// This model reports no property validation errors.
        /// </summary>
        public override void GetPropertyError(string propertyName, ErrorInfo info) {
        }
    }
}
