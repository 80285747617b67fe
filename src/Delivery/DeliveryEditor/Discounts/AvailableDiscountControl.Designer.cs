namespace Brarovo.Plugin.Delivery.Delivery.DeliveryEditor.Discounts
{
    partial class AvailableDiscountControl
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing) {
                if (components != null)
                    components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AvailableDiscountControl));
            this.labelDiscountSum = new DevExpress.XtraEditors.LabelControl();
            this.bindingSource = new System.Windows.Forms.BindingSource();
            this.discountCheck = new Brarovo.UI.Common.Controls.MVVM.MVVMCheckEdit();
            ((System.ComponentModel.ISupportInitialize)(this.bindingSource)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.discountCheck.Properties)).BeginInit();
            this.SuspendLayout();
            // 
            // labelDiscountSum
            // 
            this.labelDiscountSum.DataBindings.Add(new System.Windows.Forms.Binding("Text", this.bindingSource, "DiscountSumString", true));
            resources.ApplyResources(this.labelDiscountSum, "labelDiscountSum");
            this.labelDiscountSum.Name = "labelDiscountSum";
            // 
            // bindingSource
            // 
            this.bindingSource.DataSource = typeof(Brarovo.Plugin.Delivery.Delivery.DeliveryEditor.Discounts.AvailableDiscountItemModel);
            // 
            // discountCheck
            // 
            this.discountCheck.Command = null;
            this.discountCheck.DataBindings.Add(new System.Windows.Forms.Binding("Checked", this.bindingSource, "Selected", true, System.Windows.Forms.DataSourceUpdateMode.OnPropertyChanged));
            this.discountCheck.DataBindings.Add(new System.Windows.Forms.Binding("Text", this.bindingSource, "Name", true, System.Windows.Forms.DataSourceUpdateMode.OnPropertyChanged));
            resources.ApplyResources(this.discountCheck, "discountCheck");
            this.discountCheck.Name = "discountCheck";
            this.discountCheck.Properties.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("discountCheck.Properties.Appearance.Font")));
            this.discountCheck.Properties.Appearance.Options.UseFont = true;
            this.discountCheck.Properties.Appearance.Options.UseTextOptions = true;
            this.discountCheck.Properties.Appearance.TextOptions.Trimming = DevExpress.Utils.Trimming.None;
            this.discountCheck.Properties.Appearance.TextOptions.WordWrap = DevExpress.Utils.WordWrap.NoWrap;
            this.discountCheck.Properties.Caption = resources.GetString("discountCheck.Properties.Caption");
            // 
            // AvailableDiscountControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.Controls.Add(this.labelDiscountSum);
            this.Controls.Add(this.discountCheck);
            this.Name = "AvailableDiscountControl";
            ((System.ComponentModel.ISupportInitialize)(this.bindingSource)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.discountCheck.Properties)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.BindingSource bindingSource;
        private UI.Common.Controls.MVVM.MVVMCheckEdit discountCheck;
        private DevExpress.XtraEditors.LabelControl labelDiscountSum;
    }
}
