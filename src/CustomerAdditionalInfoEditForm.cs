/*
 * Dialog for editing a customer's additional info: the passed model is shown in a
 * CustomerAdditionalInfoControl, and the OK and Cancel buttons close the dialog with the matching
 * DialogResult.
 */
namespace Brarovo.Plugin.Delivery
{
    using System.ComponentModel;
    using System.Windows.Forms;

    using DevExpress.XtraEditors;

    using Brarovo.Data;
    using Brarovo.UI.BRDCustomers.Customers;

    internal sealed class CustomerAdditionalInfoEditForm : XtraForm
    {
        private readonly Customer model;

        private IContainer components;
        private CustomerAdditionalInfoControl customerAdditionalInfoControl;
        private Panel panel1;
        private SimpleButton buttonCancel;
        private SimpleButton buttonOk;

        public CustomerAdditionalInfoEditForm(CustomerAdditionalInfoModel model)
        {
            InitializeComponent();

            // Any property change on the model enables the OK button, so it signals that an edit
            // has happened; this handler never disables it again.
            model.PropertyChanged += editModel_PropertyChanged;
            customerAdditionalInfoControl.Customer = model;
        }

        private void editModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            buttonOk.Enabled = true;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            var resources = new ComponentResourceManager(typeof(CustomerAdditionalInfoEditForm));
            this.panel1 = new Panel();
            this.buttonCancel = new SimpleButton();
            this.buttonOk = new SimpleButton();
            this.customerAdditionalInfoControl = new CustomerAdditionalInfoControl();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // panel1
            // 
            resources.ApplyResources(this.panel1, "panel1");
            this.panel1.Controls.Add(this.buttonCancel);
            this.panel1.Controls.Add(this.buttonOk);
            this.panel1.Name = "panel1";
            // 
            // buttonCancel
            // 
            resources.ApplyResources(this.buttonCancel, "buttonCancel");
            this.buttonCancel.DialogResult = DialogResult.Cancel;
            this.buttonCancel.Name = "buttonCancel";
            // 
            // buttonOk
            // 
            resources.ApplyResources(this.buttonOk, "buttonOk");
            this.buttonOk.DialogResult = DialogResult.OK;
            this.buttonOk.Name = "buttonOk";
            // 
            // customerAdditionalInfoControl
            // 
            resources.ApplyResources(this.customerAdditionalInfoControl, "customerAdditionalInfoControl");
            this.customerAdditionalInfoControl.Customer = null;
            this.customerAdditionalInfoControl.Name = "customerAdditionalInfoControl";
            // 
            // CustomerAdditionalInfoEditForm
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.customerAdditionalInfoControl);
            this.Controls.Add(this.panel1);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "CustomerAdditionalInfoEditForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.panel1.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
