/*
 * Dialog for picking the counteragent of a credit payment. The constructor binds the form to the
 * given model and gives the counteragent completion editor a data model built from that model.
 * Save closes with OK only after the controller's validation passes; otherwise the dialog stays
 * open. Cancel closes with Cancel.
 */
using System;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using Brarovo.Plugin.Delivery.Properties;

namespace Brarovo.Plugin.Delivery
{
    internal partial class CreditPaymentItemPropertiesEditForm : XtraForm
    {
        private readonly CreditPaymentItemPropertiesModel model;
        private readonly CreditPaymentItemPropertiesEditController controller;

        public CreditPaymentItemPropertiesEditForm(CreditPaymentItemPropertiesModel model, CreditPaymentItemPropertiesEditController controller)
        {
            InitializeComponent();

            this.model = model;
            this.controller = controller;

            // Replaces the type-level data source set in InitializeComponent, so the bindings read
            // and write this model instance.
            bindingSource.DataSource = model;
            rcCounteragent.Properties.DataModel = new CreditCounteragentCompletionModel(model);
            rcCounteragent.Properties.ShowHeader = true;
        }

        private void ClearCompletionsModels()
        {
            // Disposes the completion editor's properties, which hold the completion data model
            // created in the constructor.
            rcCounteragent.Properties.Dispose();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                ClearCompletionsModels();
                if (components != null)
                    components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void buttonSave_Click(object sender, EventArgs e)
        {
            if (controller.ValidateData())
            {
                DialogResult = DialogResult.OK;
                Close();
            }
        }

        private void buttonCancel_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
            Close();
        }
    }
}
