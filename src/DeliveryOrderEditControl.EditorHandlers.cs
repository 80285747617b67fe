/*
 * Event handlers for the delivery order editor cover keyboard moves in the items tree, the
 * confirmation toggle, address lines, the discount and referrer dialogs, order type changes and
 * item amount edits. Handlers write their results into the edited delivery, leave business
 * decisions to the controller, then refresh the affected UI. Both street address handlers end in
 * Address_Changed, so the delivery lines are always rebuilt the same way. An amount increase that
 * the controller will not allow in place can become a new copy record.
 */
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using Brarovo.Data;
using Brarovo.Framework.Common;
using Brarovo.UI;
using Brarovo.UI.Common;
using Brarovo.Plugin.Delivery.Delivery.DeliveryEditor.Discounts;
using Brarovo.Plugin.Delivery.Delivery.DeliveryEditor.OrderRecords;
using Brarovo.Plugin.Delivery.Delivery.DeliveryEditor.PaymentItems.IikoCard5;
using Brarovo.Plugin.Delivery.BraratroCard5.Data;
using Brarovo.Plugin.Delivery.Properties;
using Brarovo.UI.Common.Helpers;
using Brarovo.Common;

namespace Brarovo.Plugin.Delivery
{
    internal partial class DeliveryOrderEditControl : XtraUserControl, ICheckForClose, IAddRemoveEventHandlers
    {
        private void itemTextEdit_KeyDown(object sender, KeyEventArgs e)
        {
            // Return and Tab first post the editor's value, so the typed text is kept when the
            // editor closes.
            if (e.KeyCode == Keys.Return || e.KeyCode == Keys.Tab)
            {
                treeListItems.PostEditor();
                // SendWait sends Escape twice and waits until both are processed, so the in-place
                // editor is closed before focus moves to the next person. Shift moves focus the
                // other way.
                SendKeys.SendWait("{ESC 2}");
                treeListItems_ShiftFocusPerson(e.Shift);
                // Marking the key handled stops the tree from also acting on Return or Tab.
                e.Handled = true;
            }
        }

        private void itemSpinEdit_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Return || e.KeyCode == Keys.Tab)
            {
                treeListItems.PostEditor();
                SendKeys.SendWait("{ESC}");
                treeListItems.FocusedColumn = colItemAmount;
                // Whether the key counts as handled depends on whether ShiftFocus actually moved
                // focus away from the amount column.
                e.Handled = treeListItems_ShiftFocus(e.Shift);
            }
        }

        private void buttonDeliveryConfirmation_Click(object sender, EventArgs e)
        {
            // A missing settings instance is treated the same as confirmation being turned off.
            if (DeliveryConfirmationSettings.Instance == null
                || !DeliveryConfirmationSettings.Instance.IsConfirmationEnabled)
            {
                GuiUtil.ShowInfoMessage(MainFormInstance.MainForm, Resources.DeliveryConfirmationIsNotEnabled);
                return;
            }
            // The button works as a toggle. Unconfirmed orders get confirmed and any other status
            // gets unconfirmed, then the button is redrawn for the new state.
            if (editDelivery.DeliveryDisplayStatus == DeliveryOrderDisplayStatus.Unconfirmed)
            {
                controller.DeliveryConfirm(editDelivery, this, true);
            }
            else
            {
                controller.DeliveryUnconfirm(editDelivery);
            }
            UpdateButtonDeliveryConfirmation();
        }

        private void gridLookUpEditStreetAddress_TextChanged(object sender, EventArgs e)
        {
            // Clearing the text also drops the chosen street address, so Address_Changed falls
            // back to lines computed from the delivery's own address.
            if (gridLookUpEditStreetAddress.Text.IsNullOrEmpty())
            {
                editDelivery.DeliveryStreetAddress = null;
            }
            Address_Changed(sender, e);
        }

        private void Address_Changed(object sender, EventArgs e)
        {
            var selectedAddress = gridLookUpEditStreetAddress.EditValue as DeliveryStreetAddress;
            // Lines are copied from the chosen street address only when it carries an Address.
            // Otherwise they are derived from the delivery's address fields.
            if (selectedAddress != null && selectedAddress.Address != null)
            {
                editDelivery.DeliveryLine1 = selectedAddress.Address.Line1;
                editDelivery.DeliveryLine2 = selectedAddress.Address.Line2;
            }
            else
            {
                editDelivery.DeliveryLine1 = editDelivery.GetAddress().GetOrCalculateLine1(true);
                editDelivery.DeliveryLine2 = editDelivery.GetAddress().CalculateLine2();
            }
        }

        private void comboListButton_CheckedChanged(object sender, EventArgs e)
        {
            // The panel flag is flipped on every change event, and the checked state of the button
            // is never read.
            dynamicBraratroCard5Panel.ShowCombos = !dynamicBraratroCard5Panel.ShowCombos;
            UpdateDynamicAreaState();
        }

        private void simpleButtonDiscounts_Click(object sender, EventArgs e)
        {
            var braratroCard5ConnectModel = new DiscountsEditModel(EditDelivery, controller.BraratroCard5Controller);
            using (var dialog = new DiscountsControl(braratroCard5ConnectModel))
            {
                dialog.StartPosition = FormStartPosition.CenterParent;
                // Changes are applied only on OK. The selected discounts and the ids of the
                // selected manual conditions are stored first, and only then are the sums
                // recalculated and the controller notified.
                if (dialog.ShowDialog(this) == DialogResult.OK)
                {
                    EditDelivery.DiscountItems.Set(braratroCard5ConnectModel.BaseSelectedDiscounts);
                    EditDelivery.AppliedManualConditions.Set(
                        braratroCard5ConnectModel.AvailableItems.OfType<ManualConditionModel>().Where(mc => mc.Selected)
                            .Select(mc => mc.ConditionId));
                    EditDelivery.RecalculateSums(true);
                    controller.OnBraratroCard5DependentPropertyChanged(EditDelivery, false);
                }
            }
        }

        private void referrerButton_Click(object sender, EventArgs e)
        {
            CustomerReferrerInfo referrerInfo;
            // If no referrer info can be obtained, no dialog is shown.
            if (!controller.BraratroCard5Controller.TryGetReferrerInfo(editDelivery, out referrerInfo))
                return;

            using (var dialog = new EditReferrerForm(referrerInfo))
            {
                if (dialog.ShowDialog(this) == DialogResult.OK)
                {
                    // SetReferrer runs on a background task. The notification runs in a
                    // continuation, which fires whether or not SetReferrer succeeded.
                    Task.Factory
                        .StartNew(() =>
                            controller.BraratroCard5Controller.SetReferrer(editDelivery, dialog.ReferrerPhone, dialog.ReferrerEmail, dialog.Delete))
                        .ContinueWith(t =>
                            controller.OnBraratroCard5DependentPropertyChanged(editDelivery, false));
                }
            }
        }

        private void brarovoCompletionOrderType_EditValueChanging(object sender, ChangingEventArgs e)
        {
            var newValue = (OrderType)e.NewValue;
            var oldValue = (OrderType)e.OldValue;
            // The flag is recomputed on every change, so switching back to the original service
            // type resets it to false.
            editDelivery.IsOrderServiceTypeChanged = newValue.OrderServiceType != oldValue.OrderServiceType;
        }

        private void itemSpinEdit_EditValueChanging(object sender, ChangingEventArgs e)
        {
            var rec = treeListItems.GetFocusedRecord<OrderItemParentProductRecord>();
            if (rec == null || rec.IsEmpty)
            {
                return;
            }
            var oldValue = (decimal)e.OldValue;
            decimal newValue;
            // Text input is parsed with the invariant culture, so "2.5" is accepted. Values of any
            // other type leave the edit untouched.
            if (e.NewValue is string)
            {
                if (!decimal.TryParse((string)e.NewValue, System.Globalization.NumberStyles.Float,
                    System.Globalization.CultureInfo.InvariantCulture, out newValue))
                {
                    return;
                }
            }
            else if (e.NewValue is decimal)
            {
                newValue = (decimal)e.NewValue;
            }
            else
            {
                return;
            }
            // Decreases pass through, and so does the first amount set in an empty record. For
            // example, 0 to 1 returns here, while 2 to 3 goes on to the controller check.
            if (oldValue > newValue || (oldValue == 0 && newValue <= 1))
            {
                // количество уменьшается или это проставление количества в пустом рекорде
                return;
            }

            if (controller.CanChangeItemAmount(rec, editDelivery, newValue, oldValue))
            {
                return;
            }

            // On success, the focused record keeps oldValue and focus moves to the new copy. A
            // null result lets the new amount stand.
            var res = controller.AddCopyRecordWithNewAmount(rec, editDelivery, newValue, oldValue);
            if (res != null)
            {
                e.NewValue = oldValue;
                SetFocus(res);
                UpdateTreeListItems();
            }
        }

        private void itemProductCompletion_UpdateDisplayFilter(object sender, DisplayFilterEventArgs e)
        {
            if (e.FilterText != string.Empty)
            {
                // Non-empty filter text is wrapped in double quotes, so pizza becomes "pizza".
                e.FilterText = "\"" + e.FilterText + "\"";
            }
        }
    }
}
