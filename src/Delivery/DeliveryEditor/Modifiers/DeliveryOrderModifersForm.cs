/*
 * Runs the modifier-editing dialog for a delivery order line by wrapping a
 * DeliveryOrderModifersControl, handing it the view model and controller, and binding the footer
 * buttons to the same model. Every close path defers to the control: Cancel, Esc and Alt+F4 close
 * only if the control agrees, and OK closes only if the control's validation passes. The
 * split/concat button and the form's Shown event are passed straight on to the control.
 */
using System;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using Brarovo.UI.Common.Helpers;

namespace Brarovo.Plugin.Delivery.Delivery.DeliveryEditor.Modifiers
{
    partial class DeliveryOrderModifersForm: XtraForm
    {
        public DeliveryOrderModifersForm(ModifiersEditViewModel data, DeliveryOrderModifiersController controller)
        {
            if (data == null)
            {
                throw new ArgumentNullException("data");
            }
            if (controller == null)
            {
                throw new ArgumentNullException("controller");
            }


            // The embedded control is created here, so it can only be initialised after this call.
            InitializeComponent();
            deliveryOrderModifersControl1.Init(data, controller);
            // Replaces the designer's type placeholder with the real view model, so the button
            // bindings and the chained child binding sources start reading live data.
            bindingSource.DataSource = data;
            
            // Visibility is read once here rather than bound like the buttons' Enabled state.
            splitOrConcatButton.Visible = data.CanSplitItem;
            buttonOk.Enabled = data.AllowEditModifiers;
        }
               
        private void buttonCancel_Click(object sender, EventArgs e)
        {
            Cancel();
        }
        
        private void Cancel()
        {
            // The embedded control decides whether cancelling may go ahead; if it returns false
            // the form stays open.
            if (deliveryOrderModifersControl1.Cancel())
            {
                DialogResult = DialogResult.Cancel;
                Close();
            }
            
        }

        protected override bool ProcessKeyPreview(ref Message m)
        {
            KeyEventArgs keyEventArgs = KeyMessagesTrapper.ConvertMessageToKeyArg(m, ModifierKeys);
            // Messages that are not key messages yield null and pass straight through.
            if (keyEventArgs != null)
            {
                if (IsClosingKey(keyEventArgs))
                {
                    // The message still reaches the base handler after Cancel runs.
                    Cancel();
                }
            }
            return base.ProcessKeyPreview(ref m);
        }

        private static bool IsClosingKey(KeyEventArgs keyEventArgs)
        {
            // Matches Esc alone, or Alt+F4 with Alt as the only modifier, so Ctrl+Alt+F4 is not
            // treated as closing.
            return keyEventArgs.KeyCode == Keys.Escape ||
                   (keyEventArgs.Modifiers == Keys.Alt && keyEventArgs.KeyCode == Keys.F4);
        }

        private void buttonOk_Click(object sender, EventArgs e)
        {
            // Invalid input keeps the dialog open without setting a DialogResult.
            if (!deliveryOrderModifersControl1.ValidateModel())
            {
                return;
            }
            DialogResult = DialogResult.OK;
            Close();
        }

        private void splitOrConcatButton_Click(object sender, EventArgs e)
        {
            deliveryOrderModifersControl1.SplitOrConcat();
        }

        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            // The control's shown hook runs after the form's own Shown handling.
            deliveryOrderModifersControl1.OnShown();
        }
    }
}
