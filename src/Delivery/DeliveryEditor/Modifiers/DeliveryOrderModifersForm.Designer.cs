namespace Brarovo.Plugin.Delivery.Delivery.DeliveryEditor.Modifiers
{
    partial class DeliveryOrderModifersForm
    {
        private System.ComponentModel.IContainer components;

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
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DeliveryOrderModifersForm));
            this.bindingSource = new System.Windows.Forms.BindingSource(this.components);
            this.panelFooter = new DevExpress.XtraEditors.PanelControl();
            this.splitOrConcatButton = new DevExpress.XtraEditors.SimpleButton();
            this.buttonOk = new DevExpress.XtraEditors.SimpleButton();
            this.buttonCancel = new DevExpress.XtraEditors.SimpleButton();
            this.mainScrollableControl = new DevExpress.XtraEditors.XtraScrollableControl();
            this.deliveryOrderModifersControl1 = new DeliveryOrderModifersControl();
            this.availableProductsForPieceBindingSource = new System.Windows.Forms.BindingSource(this.components);
            this.commonItemsBindingSource = new System.Windows.Forms.BindingSource(this.components);
            this.availableSizesBindingSource = new System.Windows.Forms.BindingSource(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.bindingSource)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.panelFooter)).BeginInit();
            this.panelFooter.SuspendLayout();
            this.mainScrollableControl.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.availableProductsForPieceBindingSource)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.commonItemsBindingSource)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.availableSizesBindingSource)).BeginInit();
            this.SuspendLayout();
            // 
            // bindingSource
            // 
            this.bindingSource.DataSource = typeof(ModifiersEditViewModel);
            // 
            // panelFooter
            // 
            this.panelFooter.Appearance.Options.UseBackColor = true;
            this.panelFooter.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.panelFooter.Controls.Add(this.splitOrConcatButton);
            this.panelFooter.Controls.Add(this.buttonOk);
            this.panelFooter.Controls.Add(this.buttonCancel);
            resources.ApplyResources(this.panelFooter, "panelFooter");
            this.panelFooter.Name = "panelFooter";
            // 
            // splitOrConcatButton
            // 
            resources.ApplyResources(this.splitOrConcatButton, "splitOrConcatButton");
            this.splitOrConcatButton.DataBindings.Add(new System.Windows.Forms.Binding("Text", this.bindingSource, "SplitOrConcatItemButtonText", true, System.Windows.Forms.DataSourceUpdateMode.OnPropertyChanged));
            this.splitOrConcatButton.DataBindings.Add(new System.Windows.Forms.Binding("Enabled", this.bindingSource, "AllowEditModifiers", true));
            this.splitOrConcatButton.Name = "splitOrConcatButton";
            this.splitOrConcatButton.Click += new System.EventHandler(this.splitOrConcatButton_Click);
            // 
            // buttonOk
            // 
            resources.ApplyResources(this.buttonOk, "buttonOk");
            this.buttonOk.DataBindings.Add(new System.Windows.Forms.Binding("Enabled", this.bindingSource, "AllowEditModifiers", true, System.Windows.Forms.DataSourceUpdateMode.OnPropertyChanged));
            this.buttonOk.Name = "buttonOk";
            this.buttonOk.Click += new System.EventHandler(this.buttonOk_Click);
            // 
            // buttonCancel
            // 
            resources.ApplyResources(this.buttonCancel, "buttonCancel");
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Click += new System.EventHandler(this.buttonCancel_Click);
            // 
            // mainScrollableControl
            // 
            this.mainScrollableControl.Controls.Add(this.deliveryOrderModifersControl1);
            resources.ApplyResources(this.mainScrollableControl, "mainScrollableControl");
            this.mainScrollableControl.Name = "mainScrollableControl";
            // 
            // deliveryOrderModifersControl1
            // 
            resources.ApplyResources(this.deliveryOrderModifersControl1, "deliveryOrderModifersControl1");
            this.deliveryOrderModifersControl1.Name = "deliveryOrderModifersControl1";
            // 
            // availableProductsForPieceBindingSource
            // 
            this.availableProductsForPieceBindingSource.DataMember = "AvailableProductsForPiece";
            this.availableProductsForPieceBindingSource.DataSource = this.bindingSource;
            // 
            // commonItemsBindingSource
            // 
            this.commonItemsBindingSource.DataMember = "CommonModifiers";
            this.commonItemsBindingSource.DataSource = this.bindingSource;
            this.bindingSource.DataSource = typeof(ModifiersEditViewModel);
            // 
            // availableSizesBindingSource
            // 
            this.availableSizesBindingSource.DataMember = "AvailableSizes";
            this.availableSizesBindingSource.DataSource = this.bindingSource;
            // 
            // DeliveryOrderModifersForm
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.mainScrollableControl);
            this.Controls.Add(this.panelFooter);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "DeliveryOrderModifersForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            ((System.ComponentModel.ISupportInitialize)(this.bindingSource)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.panelFooter)).EndInit();
            this.panelFooter.ResumeLayout(false);
            this.mainScrollableControl.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.availableProductsForPieceBindingSource)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.commonItemsBindingSource)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.availableSizesBindingSource)).EndInit();
            this.ResumeLayout(false);
        }

        private DevExpress.XtraEditors.PanelControl panelFooter;
        private System.Windows.Forms.BindingSource bindingSource;
        private DevExpress.XtraEditors.SimpleButton buttonOk;
        private DevExpress.XtraEditors.SimpleButton buttonCancel;
        private DevExpress.XtraEditors.XtraScrollableControl mainScrollableControl;
        private DevExpress.XtraEditors.SimpleButton splitOrConcatButton;
        private DeliveryOrderModifersControl deliveryOrderModifersControl1;
        private System.Windows.Forms.BindingSource availableProductsForPieceBindingSource;
        private System.Windows.Forms.BindingSource commonItemsBindingSource;
        private System.Windows.Forms.BindingSource availableSizesBindingSource;
    }
}
