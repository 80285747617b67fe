/*
 * Dialog for entering a card number and sum to pay, bound to a
 * PlastekCashPaymentTypePropertiesModel whose Header becomes the window title. Save closes the
 * dialog with OK, which runs the supplied callback during closing.
 */
using System;
using DevExpress.XtraEditors;

namespace Brarovo.Plugin.Delivery
{
    internal partial class PlastekPaymentTypeForm : XtraForm
    {
        private readonly PlastekCashPaymentTypePropertiesModel model;

        // Проверяет и, если все нормально, применяет новые свойства
        private readonly Func<PlastekCashPaymentTypePropertiesModel, bool>
            validateAndTryToApplyNewProperties;

        public PlastekPaymentTypeForm(PlastekCashPaymentTypePropertiesModel model,
            Func<PlastekCashPaymentTypePropertiesModel, bool> validateAndTryToApplyNewProperties)
        {
            InitializeComponent();
            this.model = model;
            this.validateAndTryToApplyNewProperties = validateAndTryToApplyNewProperties;
            bindingSource.DataSource = model;

            // The spin editor cannot go above the model's available sum.
            spinEditSumToPay.Properties.MaxValue = model.MaxAvailableSum;
        }

        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            // Only an OK close runs the callback, and a false result cancels the close so the user
            // can correct the values.
            if (DialogResult == System.Windows.Forms.DialogResult.OK)
                e.Cancel = !validateAndTryToApplyNewProperties(model);
            base.OnClosing(e);
        }

        private void buttonExactSum_Click(object sender, EventArgs e)
        {
            // Fills in the exact amount with one click.
            model.SumToPay = model.ExactSum;
        }
    }
}
