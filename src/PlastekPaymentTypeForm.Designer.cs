using DevExpress.XtraEditors;
using Brarovo.Plugin.Delivery.Properties;

namespace Brarovo.Plugin.Delivery
{
    partial class PlastekPaymentTypeForm
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PlastekPaymentTypeForm));
            this.buttonCancel = new DevExpress.XtraEditors.SimpleButton();
            this.errorProvider = new DevExpress.XtraEditors.DXErrorProvider.DXErrorProvider();
            this.bindingSource = new System.Windows.Forms.BindingSource();
            this.buttonSave = new DevExpress.XtraEditors.SimpleButton();
            this.labelCardNumber = new DevExpress.XtraEditors.LabelControl();
            this.textCardNumber = new DevExpress.XtraEditors.TextEdit();
            this.spinEditSumToPay = new DevExpress.XtraEditors.SpinEdit();
            this.lblSum = new DevExpress.XtraEditors.LabelControl();
            this.buttonExactSum = new DevExpress.XtraEditors.SimpleButton();
            ((System.ComponentModel.ISupportInitialize)(this.errorProvider)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.bindingSource)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.textCardNumber.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.spinEditSumToPay.Properties)).BeginInit();
            this.SuspendLayout();
            // 
            // buttonCancel
            // 
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            resources.ApplyResources(this.buttonCancel, "buttonCancel");
            this.buttonCancel.Name = "buttonCancel";
            // 
            // errorProvider
            // 
            this.errorProvider.ContainerControl = this;
            this.errorProvider.DataSource = this.bindingSource;
            // 
            // bindingSource
            // 
            this.bindingSource.DataSource = typeof(PlastekCashPaymentTypePropertiesModel);
            // 
            // buttonSave
            // 
            this.buttonSave.DialogResult = System.Windows.Forms.DialogResult.OK;
            resources.ApplyResources(this.buttonSave, "buttonSave");
            this.buttonSave.Name = "buttonSave";
            // 
            // labelCardNumber
            // 
            resources.ApplyResources(this.labelCardNumber, "labelCardNumber");
            this.labelCardNumber.Name = "labelCardNumber";
            // 
            // textCardNumber
            // 
            this.textCardNumber.DataBindings.Add(new System.Windows.Forms.Binding("Text", this.bindingSource, "CardNumber", true));
            resources.ApplyResources(this.textCardNumber, "textCardNumber");
            this.textCardNumber.Name = "textCardNumber";
            // 
            // spinEditSumToPay
            // 
            this.spinEditSumToPay.DataBindings.Add(new System.Windows.Forms.Binding("EditValue", this.bindingSource, "SumToPay", true, System.Windows.Forms.DataSourceUpdateMode.OnPropertyChanged));
            resources.ApplyResources(this.spinEditSumToPay, "spinEditSumToPay");
            this.spinEditSumToPay.Name = "spinEditSumToPay";
            this.spinEditSumToPay.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton()});
            this.spinEditSumToPay.Properties.Mask.EditMask = resources.GetString("spinEditSumToPay.Properties.Mask.EditMask");
            this.spinEditSumToPay.Properties.Mask.UseMaskAsDisplayFormat = ((bool)(resources.GetObject("spinEditSumToPay.Properties.Mask.UseMaskAsDisplayFormat")));
            // 
            // lblSum
            // 
            resources.ApplyResources(this.lblSum, "lblSum");
            this.lblSum.Name = "lblSum";
            // 
            // buttonExactSum
            // 
            resources.ApplyResources(this.buttonExactSum, "buttonExactSum");
            this.buttonExactSum.Name = "buttonExactSum";
            this.buttonExactSum.Click += new System.EventHandler(this.buttonExactSum_Click);
            // 
            // PlastekPaymentTypeForm
            // 
            this.AcceptButton = this.buttonSave;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.buttonCancel;
            this.Controls.Add(this.buttonExactSum);
            this.Controls.Add(this.lblSum);
            this.Controls.Add(this.spinEditSumToPay);
            this.Controls.Add(this.textCardNumber);
            this.Controls.Add(this.labelCardNumber);
            this.Controls.Add(this.buttonSave);
            this.Controls.Add(this.buttonCancel);
            this.DataBindings.Add(new System.Windows.Forms.Binding("Text", this.bindingSource, "Header", true));
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "PlastekPaymentTypeForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            ((System.ComponentModel.ISupportInitialize)(this.errorProvider)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.bindingSource)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.textCardNumber.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.spinEditSumToPay.Properties)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private SimpleButton buttonCancel;
        private System.Windows.Forms.BindingSource bindingSource;
        private DevExpress.XtraEditors.DXErrorProvider.DXErrorProvider errorProvider;
        private TextEdit textCardNumber;
        private LabelControl labelCardNumber;
        private SimpleButton buttonSave;
        private LabelControl lblSum;
        private SpinEdit spinEditSumToPay;
        private SimpleButton buttonExactSum;
    }
}
