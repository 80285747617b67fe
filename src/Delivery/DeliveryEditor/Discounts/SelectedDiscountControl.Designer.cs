using System.ComponentModel;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using DevExpress.Utils;

namespace Brarovo.Plugin.Delivery.Delivery.DeliveryEditor.Discounts {
    internal class SelectedDiscountControl : UserControl {
        private IContainer components;
        private LabelControl labelDiscountName;
        private BindingSource bindingSource;
        private LabelControl labelDiscountSum;
        private LabelControl labelDiscountAdditionalInfo;

        public SelectedDiscountControl(SelectedDiscountItemModel model) {
            InitializeComponent();
            bindingSource.DataSource = model;
        }

        protected override void Dispose(bool disposing) {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent() {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SelectedDiscountControl));
            this.labelDiscountName = new DevExpress.XtraEditors.LabelControl();
            this.bindingSource = new System.Windows.Forms.BindingSource(this.components);
            this.labelDiscountSum = new DevExpress.XtraEditors.LabelControl();
            this.labelDiscountAdditionalInfo = new DevExpress.XtraEditors.LabelControl();
            ((System.ComponentModel.ISupportInitialize)(this.bindingSource)).BeginInit();
            this.SuspendLayout();
            // 
            // labelDiscountName
            // 
            this.labelDiscountName.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("labelDiscountName.Appearance.Font")));
            this.labelDiscountName.DataBindings.Add(new System.Windows.Forms.Binding("Text", this.bindingSource, "Name", true, System.Windows.Forms.DataSourceUpdateMode.OnPropertyChanged));
            resources.ApplyResources(this.labelDiscountName, "labelDiscountName");
            this.labelDiscountName.Name = "labelDiscountName";
            // 
            // bindingSource
            // 
            this.bindingSource.DataSource = typeof(Brarovo.Plugin.Delivery.Delivery.DeliveryEditor.Discounts.SelectedDiscountItemModel);
            // 
            // labelDiscountSum
            // 
            this.labelDiscountSum.DataBindings.Add(new System.Windows.Forms.Binding("Text", this.bindingSource, "DiscountSumString", true, System.Windows.Forms.DataSourceUpdateMode.OnPropertyChanged));
            resources.ApplyResources(this.labelDiscountSum, "labelDiscountSum");
            this.labelDiscountSum.Name = "labelDiscountSum";
            // 
            // labelDiscountAdditionalInfo
            // 
            this.labelDiscountAdditionalInfo.DataBindings.Add(new System.Windows.Forms.Binding("Text", this.bindingSource, "AdditionalText", true));
            resources.ApplyResources(this.labelDiscountAdditionalInfo, "labelDiscountAdditionalInfo");
            this.labelDiscountAdditionalInfo.Name = "labelDiscountAdditionalInfo";
            // 
            // SelectedDiscountControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.Controls.Add(this.labelDiscountAdditionalInfo);
            this.Controls.Add(this.labelDiscountSum);
            this.Controls.Add(this.labelDiscountName);
            this.Name = "SelectedDiscountControl";
            ((System.ComponentModel.ISupportInitialize)(this.bindingSource)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
    }
}
