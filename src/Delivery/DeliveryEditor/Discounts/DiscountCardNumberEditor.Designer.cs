using System;
using System.ComponentModel;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.DXErrorProvider;
using Brarovo.Plugin.Delivery.Properties;
using Brarovo.UI.Validation;

namespace Brarovo.Plugin.Delivery.Delivery.DeliveryEditor.Discounts {
    internal class DiscountCardNumberEditor : XtraForm {
        private readonly DiscountCardNumberEntryModel model;

        private System.ComponentModel.IContainer components;
        private LabelControl labelCardNumber;
        private TextEdit textEditCardNumber;
        private BindingSource bindingSource;
        private DXErrorProvider errorProvider;
        private SimpleButton buttonOk;
        private SimpleButton buttonCancel;
        private LabelControl labelFoundedDiscountCaption;
        private LabelControl labelFoundedDiscount;

        public DiscountCardNumberEditor(DiscountCardNumberEntryModel model) {
            if (model == null)
                throw new ArgumentNullException("model");

            InitializeComponent();

            this.model = model;

            bindingSource.DataSource = model;
        }

        private void buttonOk_Click(object sender, EventArgs e) {
            var info = model.ValidateData();
            if (info.HasError()) {
                Brarovo.UI.Common.Helpers.GuiUtil.ShowErrorMessage(this, info.ErrorText);
                return;
            }

            if (model.FoundedCardTypeDifferFromChecked() && DialogResult.No ==
                Brarovo.UI.Common.Helpers.GuiUtil.ShowYesNoMessageBox(this, string.Format(Resources.DiscountDifferFromChecked, 
                                                                                   model.FoundCard.Type))) {
                return;
            }

            DialogResult = DialogResult.OK;
            Close();
        }

        private void buttonCancel_Click(object sender, EventArgs e) {
            DialogResult = DialogResult.Cancel;
            Close();
        }

        protected override void Dispose(bool disposing) {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent() {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DiscountCardNumberEditor));
            this.labelCardNumber = new DevExpress.XtraEditors.LabelControl();
            this.textEditCardNumber = new DevExpress.XtraEditors.TextEdit();
            this.errorProvider = new DevExpress.XtraEditors.DXErrorProvider.DXErrorProvider(this.components);
            this.buttonCancel = new DevExpress.XtraEditors.SimpleButton();
            this.buttonOk = new DevExpress.XtraEditors.SimpleButton();
            this.labelFoundedDiscountCaption = new DevExpress.XtraEditors.LabelControl();
            this.labelFoundedDiscount = new DevExpress.XtraEditors.LabelControl();
            this.bindingSource = new System.Windows.Forms.BindingSource(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.textEditCardNumber.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.errorProvider)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.bindingSource)).BeginInit();
            this.SuspendLayout();
            // 
            // labelCardNumber
            // 
            resources.ApplyResources(this.labelCardNumber, "labelCardNumber");
            this.labelCardNumber.Name = "labelCardNumber";
            // 
            // textEditCardNumber
            // 
            this.textEditCardNumber.DataBindings.Add(new System.Windows.Forms.Binding("EditValue", this.bindingSource, "CardNumber", true, System.Windows.Forms.DataSourceUpdateMode.OnPropertyChanged));
            resources.ApplyResources(this.textEditCardNumber, "textEditCardNumber");
            this.textEditCardNumber.Name = "textEditCardNumber";
            // 
            // errorProvider
            // 
            this.errorProvider.ContainerControl = this;
            this.errorProvider.DataSource = this.bindingSource;
            // 
            // buttonCancel
            // 
            resources.ApplyResources(this.buttonCancel, "buttonCancel");
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Click += new System.EventHandler(this.buttonCancel_Click);
            // 
            // buttonOk
            // 
            resources.ApplyResources(this.buttonOk, "buttonOk");
            this.buttonOk.Name = "buttonOk";
            this.buttonOk.Click += new System.EventHandler(this.buttonOk_Click);
            // 
            // labelFoundedDiscountCaption
            // 
            resources.ApplyResources(this.labelFoundedDiscountCaption, "labelFoundedDiscountCaption");
            this.labelFoundedDiscountCaption.Name = "labelFoundedDiscountCaption";
            // 
            // labelFoundedDiscount
            // 
            this.labelFoundedDiscount.DataBindings.Add(new System.Windows.Forms.Binding("Text", this.bindingSource, "Discount", true));
            resources.ApplyResources(this.labelFoundedDiscount, "labelFoundedDiscount");
            this.labelFoundedDiscount.Name = "labelFoundedDiscount";
            // 
            // bindingSource
            // 
            this.bindingSource.DataSource = typeof(Brarovo.Plugin.Delivery.Delivery.DeliveryEditor.Discounts.DiscountCardNumberEntryModel);
            // 
            // DiscountCardNumberEditor
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.labelFoundedDiscount);
            this.Controls.Add(this.labelFoundedDiscountCaption);
            this.Controls.Add(this.buttonOk);
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.textEditCardNumber);
            this.Controls.Add(this.labelCardNumber);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "DiscountCardNumberEditor";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            ((System.ComponentModel.ISupportInitialize)(this.textEditCardNumber.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.errorProvider)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.bindingSource)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
    }
}
