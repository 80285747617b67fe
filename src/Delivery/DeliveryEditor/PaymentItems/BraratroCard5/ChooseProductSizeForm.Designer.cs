using System.ComponentModel;
using System.Windows.Forms;

namespace Brarovo.Plugin.Delivery.Delivery.DeliveryEditor.PaymentItems.BraratroCard5
{
    internal partial class ChooseProductSizeForm
    {
        private IContainer components;

        private BindingSource availableSizesBindingSource;
        private Label SizeLabel;
        private Brarovo.UI.Common.Controls.BrarovoLookUpEdit.BrarovoLookUpEditControl lookUpProductSize;
        private Brarovo.UI.Common.Controls.BrarovoLookUpEdit.BrarovoLookUpEditControl brarovoLookUpEditControl1;
        private DevExpress.XtraEditors.SimpleButton buttonCancel;
        private DevExpress.XtraEditors.SimpleButton buttonSave;
        private BindingSource bindingSource;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ChooseProductSizeForm));
            DevExpress.Utils.SerializableAppearanceObject serializableAppearanceObject1 = new DevExpress.Utils.SerializableAppearanceObject();
            DevExpress.Utils.SerializableAppearanceObject serializableAppearanceObject2 = new DevExpress.Utils.SerializableAppearanceObject();
            this.availableSizesBindingSource = new System.Windows.Forms.BindingSource(this.components);
            this.bindingSource = new System.Windows.Forms.BindingSource(this.components);
            this.SizeLabel = new System.Windows.Forms.Label();
            this.lookUpProductSize = new Brarovo.UI.Common.Controls.BrarovoLookUpEdit.BrarovoLookUpEditControl();
            this.brarovoLookUpEditControl1 = new Brarovo.UI.Common.Controls.BrarovoLookUpEdit.BrarovoLookUpEditControl();
            this.buttonCancel = new DevExpress.XtraEditors.SimpleButton();
            this.buttonSave = new DevExpress.XtraEditors.SimpleButton();
            ((System.ComponentModel.ISupportInitialize)(this.availableSizesBindingSource)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.bindingSource)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.lookUpProductSize.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.brarovoLookUpEditControl1.Properties)).BeginInit();
            this.SuspendLayout();
            // 
            // availableSizesBindingSource
            // 
            this.availableSizesBindingSource.DataMember = "AvailableSizes";
            this.availableSizesBindingSource.DataSource = this.bindingSource;
            // 
            // bindingSource
            // 
            this.bindingSource.DataSource = typeof(ChooseProductSizeModel);
            // 
            // SizeLabel
            // 
            resources.ApplyResources(this.SizeLabel, "SizeLabel");
            this.SizeLabel.Name = "SizeLabel";
            // 
            // lookUpProductSize
            // 
            resources.ApplyResources(this.lookUpProductSize, "lookUpProductSize");
            this.lookUpProductSize.Name = "lookUpProductSize";
            this.lookUpProductSize.Properties.Appearance.Options.UseFont = true;
            this.lookUpProductSize.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(((DevExpress.XtraEditors.Controls.ButtonPredefines)(resources.GetObject("lookUpProductSize.Properties.Buttons"))), resources.GetString("lookUpProductSize.Properties.Buttons1"), ((int)(resources.GetObject("lookUpProductSize.Properties.Buttons2"))), ((bool)(resources.GetObject("lookUpProductSize.Properties.Buttons3"))), ((bool)(resources.GetObject("lookUpProductSize.Properties.Buttons4"))), ((bool)(resources.GetObject("lookUpProductSize.Properties.Buttons5"))), ((DevExpress.XtraEditors.ImageLocation)(resources.GetObject("lookUpProductSize.Properties.Buttons6"))), ((System.Drawing.Image)(resources.GetObject("lookUpProductSize.Properties.Buttons7"))), new DevExpress.Utils.KeyShortcut(System.Windows.Forms.Keys.None), serializableAppearanceObject1, resources.GetString("lookUpProductSize.Properties.Buttons8"), resources.GetObject("lookUpProductSize.Properties.Buttons9"), ((DevExpress.Utils.SuperToolTip)(resources.GetObject("lookUpProductSize.Properties.Buttons10"))), ((bool)(resources.GetObject("lookUpProductSize.Properties.Buttons11"))))});
            this.lookUpProductSize.Properties.Columns.AddRange(new DevExpress.XtraEditors.Controls.LookUpColumnInfo[] {
            new DevExpress.XtraEditors.Controls.LookUpColumnInfo(resources.GetString("lookUpProductSize.Properties.Columns"), resources.GetString("lookUpProductSize.Properties.Columns1"))});
            this.lookUpProductSize.Properties.DataModel = null;
            this.lookUpProductSize.Properties.DataSource = this.availableSizesBindingSource;
            this.lookUpProductSize.Properties.DisplayMember = "NameLocal";
            this.lookUpProductSize.Properties.ReadOnly = false;
            // 
            // brarovoLookUpEditControl1
            // 
            this.brarovoLookUpEditControl1.DataBindings.Add(new System.Windows.Forms.Binding("EditValue", this.bindingSource, "SelectedSize", true));
            resources.ApplyResources(this.brarovoLookUpEditControl1, "brarovoLookUpEditControl1");
            this.brarovoLookUpEditControl1.Name = "brarovoLookUpEditControl1";
            this.brarovoLookUpEditControl1.Properties.Appearance.Options.UseFont = true;
            this.brarovoLookUpEditControl1.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(((DevExpress.XtraEditors.Controls.ButtonPredefines)(resources.GetObject("brarovoLookUpEditControl1.Properties.Buttons"))), resources.GetString("brarovoLookUpEditControl1.Properties.Buttons1"), ((int)(resources.GetObject("brarovoLookUpEditControl1.Properties.Buttons2"))), ((bool)(resources.GetObject("brarovoLookUpEditControl1.Properties.Buttons3"))), ((bool)(resources.GetObject("brarovoLookUpEditControl1.Properties.Buttons4"))), ((bool)(resources.GetObject("brarovoLookUpEditControl1.Properties.Buttons5"))), ((DevExpress.XtraEditors.ImageLocation)(resources.GetObject("brarovoLookUpEditControl1.Properties.Buttons6"))), ((System.Drawing.Image)(resources.GetObject("brarovoLookUpEditControl1.Properties.Buttons7"))), new DevExpress.Utils.KeyShortcut(System.Windows.Forms.Keys.None), serializableAppearanceObject2, resources.GetString("brarovoLookUpEditControl1.Properties.Buttons8"), resources.GetObject("brarovoLookUpEditControl1.Properties.Buttons9"), ((DevExpress.Utils.SuperToolTip)(resources.GetObject("brarovoLookUpEditControl1.Properties.Buttons10"))), ((bool)(resources.GetObject("brarovoLookUpEditControl1.Properties.Buttons11"))))});
            this.brarovoLookUpEditControl1.Properties.Columns.AddRange(new DevExpress.XtraEditors.Controls.LookUpColumnInfo[] {
            new DevExpress.XtraEditors.Controls.LookUpColumnInfo(resources.GetString("brarovoLookUpEditControl1.Properties.Columns"), resources.GetString("brarovoLookUpEditControl1.Properties.Columns1"))});
            this.brarovoLookUpEditControl1.Properties.DataModel = null;
            this.brarovoLookUpEditControl1.Properties.DataSource = this.availableSizesBindingSource;
            this.brarovoLookUpEditControl1.Properties.DisplayMember = "NameLocal";
            this.brarovoLookUpEditControl1.Properties.NullText = resources.GetString("brarovoLookUpEditControl1.Properties.NullText");
            this.brarovoLookUpEditControl1.Properties.ReadOnly = false;
            // 
            // buttonCancel
            // 
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            resources.ApplyResources(this.buttonCancel, "buttonCancel");
            this.buttonCancel.Name = "buttonCancel";
            // 
            // buttonSave
            // 
            this.buttonSave.DialogResult = System.Windows.Forms.DialogResult.OK;
            resources.ApplyResources(this.buttonSave, "buttonSave");
            this.buttonSave.Name = "buttonSave";
            // 
            // ChooseProductSizeForm
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.buttonSave);
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.brarovoLookUpEditControl1);
            this.Controls.Add(this.SizeLabel);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ChooseProductSizeForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            ((System.ComponentModel.ISupportInitialize)(this.availableSizesBindingSource)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.bindingSource)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.lookUpProductSize.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.brarovoLookUpEditControl1.Properties)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
    }
}
