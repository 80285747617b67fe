/*
 * Modal dialog that edits the DiscountSum of a DiscountSumSetterModel through a bound spin editor;
 * its OK and Cancel buttons set the dialog result directly.
 */
using System.ComponentModel;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using Brarovo.Framework.Common.Currency;

namespace Brarovo.Plugin.Delivery.Delivery.DeliveryEditor.Discounts {
    internal class DiscountSumSetterControl : XtraForm {
        private IContainer components;
        private SimpleButton okButton;
        private SimpleButton cancelButton;
        private BindingSource bindingSource;
        private SpinEdit discountSumSpinEdit;

        public DiscountSumSetterControl(DiscountSumSetterModel model) {
            InitializeComponent();

            bindingSource.DataSource = model;
            // The mask accepts whole numbers or a fraction with up to the currency precision in
            // digits, so a precision of 2 yields \d{0,2}; the doubled braces come out of Format as
            // literal braces.
            discountSumSpinEdit.Properties.Mask.EditMask = string.Format(@"(\d*)|\d+(\R.\d{{0,{0}}})", CurrencyHelper.GetMoneyPrecision());
        }

        protected override void Dispose(bool disposing) {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent() {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DiscountSumSetterControl));
            this.okButton = new DevExpress.XtraEditors.SimpleButton();
            this.cancelButton = new DevExpress.XtraEditors.SimpleButton();
            this.discountSumSpinEdit = new DevExpress.XtraEditors.SpinEdit();
            this.bindingSource = new System.Windows.Forms.BindingSource(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.discountSumSpinEdit.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.bindingSource)).BeginInit();
            this.SuspendLayout();
            // 
            // okButton
            // 
            this.okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            resources.ApplyResources(this.okButton, "okButton");
            this.okButton.Name = "okButton";
            // 
            // cancelButton
            // 
            this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            resources.ApplyResources(this.cancelButton, "cancelButton");
            this.cancelButton.Name = "cancelButton";
            // 
            // discountSumSpinEdit
            // 
            this.discountSumSpinEdit.DataBindings.Add(new System.Windows.Forms.Binding("EditValue", this.bindingSource, "DiscountSum", true, System.Windows.Forms.DataSourceUpdateMode.OnPropertyChanged));
            resources.ApplyResources(this.discountSumSpinEdit, "discountSumSpinEdit");
            this.discountSumSpinEdit.Name = "discountSumSpinEdit";
            this.discountSumSpinEdit.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(((DevExpress.XtraEditors.Controls.ButtonPredefines)(resources.GetObject("discountSumSpinEdit.Properties.Buttons"))))});
            this.discountSumSpinEdit.Properties.Mask.MaskType = ((DevExpress.XtraEditors.Mask.MaskType)(resources.GetObject("discountSumSpinEdit.Properties.Mask.MaskType")));
            this.discountSumSpinEdit.Properties.Mask.ShowPlaceHolders = ((bool)(resources.GetObject("discountSumSpinEdit.Properties.Mask.ShowPlaceHolders")));
            this.discountSumSpinEdit.Properties.Mask.UseMaskAsDisplayFormat = ((bool)(resources.GetObject("discountSumSpinEdit.Properties.Mask.UseMaskAsDisplayFormat")));
            this.discountSumSpinEdit.Properties.MaxValue = new decimal(new int[] {
            -1530494977,
            232830,
            0,
            0});
            this.discountSumSpinEdit.Properties.MinValue = new decimal(new int[] {
            1,
            0,
            0,
            0});
            // 
            // bindingSource
            // 
            this.bindingSource.DataSource = typeof(Brarovo.Plugin.Delivery.Delivery.DeliveryEditor.Discounts.DiscountSumSetterModel);
            // 
            // DiscountSumSetterControl
            // 
            this.AcceptButton = this.okButton;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.cancelButton;
            this.ControlBox = false;
            this.Controls.Add(this.discountSumSpinEdit);
            this.Controls.Add(this.cancelButton);
            this.Controls.Add(this.okButton);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Name = "DiscountSumSetterControl";
            this.ShowInTaskbar = false;
            ((System.ComponentModel.ISupportInitialize)(this.discountSumSpinEdit.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.bindingSource)).EndInit();
            this.ResumeLayout(false);

        }
    }
}
