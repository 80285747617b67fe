using System.ComponentModel;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Repository;

namespace Brarovo.Plugin.Delivery
{
    sealed partial class DeliveryRegionsMapForm
    {
        private System.ComponentModel.IContainer components = null;

        #region Designer generated code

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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DeliveryRegionsMapForm));
            DevExpress.Utils.SerializableAppearanceObject serializableAppearanceObject1 = new DevExpress.Utils.SerializableAppearanceObject();
            this.pnlHeader = new DevExpress.XtraEditors.PanelControl();
            this.layoutControl1 = new DevExpress.XtraLayout.LayoutControl();
            this.btnAssign = new DevExpress.XtraEditors.SimpleButton();
            this.bindingSource = new System.Windows.Forms.BindingSource(this.components);
            this.lookUpEditDeliveryTermainal = new Brarovo.UI.Common.Controls.BrarovoLookUpEdit.BrarovoLookUpEditControl();
            this.bindingSourceFilteredByConceptionTerminals = new System.Windows.Forms.BindingSource(this.components);
            this.layoutControlGroup1 = new DevExpress.XtraLayout.LayoutControlGroup();
            this.layoutControlItem1 = new DevExpress.XtraLayout.LayoutControlItem();
            this.layoutControlItem2 = new DevExpress.XtraLayout.LayoutControlItem();
            this.pnlFooter = new DevExpress.XtraEditors.PanelControl();
            this.lblGoogleMapsApiKeyNotSet = new DevExpress.XtraEditors.LabelControl();
            this.btnCancel = new DevExpress.XtraEditors.SimpleButton();
            this.layoutControlItem22 = new DevExpress.XtraLayout.LayoutControlItem();
            this.pnlBody = new DevExpress.XtraEditors.PanelControl();
            ((System.ComponentModel.ISupportInitialize)(this.pnlHeader)).BeginInit();
            this.pnlHeader.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControl1)).BeginInit();
            this.layoutControl1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.bindingSource)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.lookUpEditDeliveryTermainal.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.bindingSourceFilteredByConceptionTerminals)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlGroup1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem2)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pnlFooter)).BeginInit();
            this.pnlFooter.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem22)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pnlBody)).BeginInit();
            this.pnlBody.SuspendLayout();
            this.SuspendLayout();
            // 
            // pnlHeader
            // 
            this.pnlHeader.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.pnlHeader.Controls.Add(this.layoutControl1);
            resources.ApplyResources(this.pnlHeader, "pnlHeader");
            this.pnlHeader.Name = "pnlHeader";
            // 
            // layoutControl1
            // 
            this.layoutControl1.Controls.Add(this.btnAssign);
            this.layoutControl1.Controls.Add(this.lookUpEditDeliveryTermainal);
            resources.ApplyResources(this.layoutControl1, "layoutControl1");
            this.layoutControl1.Name = "layoutControl1";
            this.layoutControl1.Root = this.layoutControlGroup1;
            // 
            // btnAssign
            // 
            this.btnAssign.DataBindings.Add(new System.Windows.Forms.Binding("Enabled", this.bindingSource, "CanChangeTerminal", true, DataSourceUpdateMode.Never));
            this.btnAssign.DialogResult = System.Windows.Forms.DialogResult.OK;
            resources.ApplyResources(this.btnAssign, "btnAssign");
            this.btnAssign.Name = "btnAssign";
            this.btnAssign.StyleController = this.layoutControl1;
            // 
            // bindingSource
            // 
            this.bindingSource.DataSource = typeof(Brarovo.Plugin.Delivery.IDeliveryRegionsMapModel);
            // 
            // lookUpEditDeliveryTermainal
            // 
            this.lookUpEditDeliveryTermainal.DataBindings.Add(new System.Windows.Forms.Binding("EditValue", this.bindingSource, "SelectedTerminal", true));
            this.lookUpEditDeliveryTermainal.DataBindings.Add(new System.Windows.Forms.Binding("Enabled", this.bindingSource, "CanChangeTerminal", true, DataSourceUpdateMode.Never));
            resources.ApplyResources(this.lookUpEditDeliveryTermainal, "lookUpEditDeliveryTermainal");
            this.lookUpEditDeliveryTermainal.Name = "lookUpEditDeliveryTermainal";
            this.lookUpEditDeliveryTermainal.Properties.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("lookUpEditDeliveryTermainal.Properties.Appearance.Font")));
            this.lookUpEditDeliveryTermainal.Properties.Appearance.Options.UseFont = true;
            this.lookUpEditDeliveryTermainal.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(((DevExpress.XtraEditors.Controls.ButtonPredefines)(resources.GetObject("lookUpEditDeliveryTermainal.Properties.Buttons"))), resources.GetString("lookUpEditDeliveryTermainal.Properties.Buttons1"), ((int)(resources.GetObject("lookUpEditDeliveryTermainal.Properties.Buttons2"))), ((bool)(resources.GetObject("lookUpEditDeliveryTermainal.Properties.Buttons3"))), ((bool)(resources.GetObject("lookUpEditDeliveryTermainal.Properties.Buttons4"))), ((bool)(resources.GetObject("lookUpEditDeliveryTermainal.Properties.Buttons5"))), ((DevExpress.XtraEditors.ImageLocation)(resources.GetObject("lookUpEditDeliveryTermainal.Properties.Buttons6"))), ((System.Drawing.Image)(resources.GetObject("lookUpEditDeliveryTermainal.Properties.Buttons7"))), new DevExpress.Utils.KeyShortcut(System.Windows.Forms.Keys.None), serializableAppearanceObject1, resources.GetString("lookUpEditDeliveryTermainal.Properties.Buttons8"), resources.GetObject("lookUpEditDeliveryTermainal.Properties.Buttons9"), ((DevExpress.Utils.SuperToolTip)(resources.GetObject("lookUpEditDeliveryTermainal.Properties.Buttons10"))), ((bool)(resources.GetObject("lookUpEditDeliveryTermainal.Properties.Buttons11"))))});
            this.lookUpEditDeliveryTermainal.Properties.Columns.AddRange(new DevExpress.XtraEditors.Controls.LookUpColumnInfo[] {
            new DevExpress.XtraEditors.Controls.LookUpColumnInfo(resources.GetString("lookUpEditDeliveryTermainal.Properties.Columns"), resources.GetString("lookUpEditDeliveryTermainal.Properties.Columns1"), ((int)(resources.GetObject("lookUpEditDeliveryTermainal.Properties.Columns2"))), ((DevExpress.Utils.FormatType)(resources.GetObject("lookUpEditDeliveryTermainal.Properties.Columns3"))), resources.GetString("lookUpEditDeliveryTermainal.Properties.Columns4"), ((bool)(resources.GetObject("lookUpEditDeliveryTermainal.Properties.Columns5"))), ((DevExpress.Utils.HorzAlignment)(resources.GetObject("lookUpEditDeliveryTermainal.Properties.Columns6")))),
            new DevExpress.XtraEditors.Controls.LookUpColumnInfo(resources.GetString("lookUpEditDeliveryTermainal.Properties.Columns7"), resources.GetString("lookUpEditDeliveryTermainal.Properties.Columns8"))});
            this.lookUpEditDeliveryTermainal.Properties.DataModel = null;
            this.lookUpEditDeliveryTermainal.Properties.DataSource = this.bindingSourceFilteredByConceptionTerminals;
            this.lookUpEditDeliveryTermainal.Properties.DisplayMember = "Name";
            this.lookUpEditDeliveryTermainal.Properties.NullText = resources.GetString("lookUpEditDeliveryTermainal.Properties.NullText");
            this.lookUpEditDeliveryTermainal.Properties.ReadOnly = false;
            this.lookUpEditDeliveryTermainal.StyleController = this.layoutControl1;
            // 
            // bindingSourceFilteredByConceptionTerminals
            // 
            this.bindingSourceFilteredByConceptionTerminals.DataMember = "FilteredByCurrentConceptionTerminals";
            this.bindingSourceFilteredByConceptionTerminals.DataSource = this.bindingSource;
            // 
            // layoutControlGroup1
            // 
            resources.ApplyResources(this.layoutControlGroup1, "layoutControlGroup1");
            this.layoutControlGroup1.GroupBordersVisible = false;
            this.layoutControlGroup1.Items.AddRange(new DevExpress.XtraLayout.BaseLayoutItem[] {
            this.layoutControlItem1,
            this.layoutControlItem2});
            this.layoutControlGroup1.Location = new System.Drawing.Point(0, 0);
            this.layoutControlGroup1.Name = "layoutControlGroup1";
            this.layoutControlGroup1.Size = new System.Drawing.Size(715, 53);
            this.layoutControlGroup1.TextVisible = false;
            // 
            // layoutControlItem1
            // 
            this.layoutControlItem1.Control = this.btnAssign;
            resources.ApplyResources(this.layoutControlItem1, "layoutControlItem1");
            this.layoutControlItem1.Location = new System.Drawing.Point(562, 0);
            this.layoutControlItem1.MinSize = new System.Drawing.Size(133, 33);
            this.layoutControlItem1.Name = "layoutControlItem1";
            this.layoutControlItem1.Size = new System.Drawing.Size(133, 33);
            this.layoutControlItem1.SizeConstraintsType = DevExpress.XtraLayout.SizeConstraintsType.Custom;
            this.layoutControlItem1.TextSize = new System.Drawing.Size(0, 0);
            this.layoutControlItem1.TextVisible = false;
            // 
            // layoutControlItem2
            // 
            this.layoutControlItem2.Control = this.lookUpEditDeliveryTermainal;
            resources.ApplyResources(this.layoutControlItem2, "layoutControlItem2");
            this.layoutControlItem2.Location = new System.Drawing.Point(0, 0);
            this.layoutControlItem2.Name = "layoutControlItem2";
            this.layoutControlItem2.Size = new System.Drawing.Size(562, 33);
            this.layoutControlItem2.TextSize = new System.Drawing.Size(114, 13);
            // 
            // pnlFooter
            // 
            this.pnlFooter.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.pnlFooter.Controls.Add(this.lblGoogleMapsApiKeyNotSet);
            this.pnlFooter.Controls.Add(this.btnCancel);
            resources.ApplyResources(this.pnlFooter, "pnlFooter");
            this.pnlFooter.Name = "pnlFooter";
            // 
            // lblGoogleMapsApiKeyNotSet
            // 
            resources.ApplyResources(this.lblGoogleMapsApiKeyNotSet, "lblGoogleMapsApiKeyNotSet");
            this.lblGoogleMapsApiKeyNotSet.Appearance.ForeColor = ((System.Drawing.Color)(resources.GetObject("lblGoogleMapsApiKeyNotSet.Appearance.ForeColor")));
            this.lblGoogleMapsApiKeyNotSet.Appearance.Options.UseForeColor = true;
            this.lblGoogleMapsApiKeyNotSet.Appearance.Options.UseTextOptions = true;
            this.lblGoogleMapsApiKeyNotSet.Appearance.TextOptions.WordWrap = DevExpress.Utils.WordWrap.NoWrap;
            this.lblGoogleMapsApiKeyNotSet.Name = "lblGoogleMapsApiKeyNotSet";
            // 
            // btnCancel
            // 
            resources.ApplyResources(this.btnCancel, "btnCancel");
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Name = "btnCancel";
            // 
            // layoutControlItem22
            // 
            resources.ApplyResources(this.layoutControlItem22, "layoutControlItem22");
            this.layoutControlItem22.Location = new System.Drawing.Point(0, 67);
            this.layoutControlItem22.Name = "layoutControlItem22";
            this.layoutControlItem22.Size = new System.Drawing.Size(575, 44);
            this.layoutControlItem22.TextSize = new System.Drawing.Size(114, 20);
            // 
            // pnlBody
            // 
            resources.ApplyResources(this.pnlBody, "pnlBody");
            this.pnlBody.Name = "pnlBody";
            // 
            // DeliveryRegionsMapForm
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btnCancel;
            this.Controls.Add(this.pnlBody);
            this.Controls.Add(this.pnlFooter);
            this.Controls.Add(this.pnlHeader);
            this.Name = "DeliveryRegionsMapForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            ((System.ComponentModel.ISupportInitialize)(this.pnlHeader)).EndInit();
            this.pnlHeader.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.layoutControl1)).EndInit();
            this.layoutControl1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.bindingSource)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.lookUpEditDeliveryTermainal.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.bindingSourceFilteredByConceptionTerminals)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlGroup1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem2)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pnlFooter)).EndInit();
            this.pnlFooter.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem22)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pnlBody)).EndInit();
            this.pnlBody.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

        private PanelControl pnlHeader;
        private PanelControl pnlFooter;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem22;
        private SimpleButton btnCancel;
        private BindingSource bindingSource;
        private DevExpress.XtraLayout.LayoutControl layoutControl1;
        private SimpleButton btnAssign;
        private DevExpress.XtraLayout.LayoutControlGroup layoutControlGroup1;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem1;
        private Brarovo.UI.Common.Controls.BrarovoLookUpEdit.BrarovoLookUpEditControl lookUpEditDeliveryTermainal;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem2;
        private BindingSource bindingSourceFilteredByConceptionTerminals;
        private PanelControl pnlBody;
        private LabelControl lblGoogleMapsApiKeyNotSet;
    }
}
