namespace Brarovo.Plugin.Delivery.Delivery.DeliveryEditor.Modifiers
{
    /// <summary>
    /// Контрол для ввода модификаторов
    /// </summary>
    partial class DeliveryOrderModifersControl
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
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DeliveryOrderModifersControl));
            DevExpress.Utils.SerializableAppearanceObject serializableAppearanceObject1 = new DevExpress.Utils.SerializableAppearanceObject();
            DevExpress.Utils.SerializableAppearanceObject serializableAppearanceObject2 = new DevExpress.Utils.SerializableAppearanceObject();
            DevExpress.Utils.SerializableAppearanceObject serializableAppearanceObject3 = new DevExpress.Utils.SerializableAppearanceObject();
            this.panelHeader = new DevExpress.XtraEditors.PanelControl();
            this.labelControl1 = new DevExpress.XtraEditors.LabelControl();
            this.lookUpProductSize = new Brarovo.UI.Common.Controls.BrarovoLookUpEdit.BrarovoLookUpEditControl();
            this.bindingSource = new System.Windows.Forms.BindingSource();
            this.availableSizesBindingSource = new System.Windows.Forms.BindingSource();
            this.labelItemProductName = new DevExpress.XtraEditors.LabelControl();
            this.labelModifersTotal = new DevExpress.XtraEditors.LabelControl();
            this.panelData = new DevExpress.XtraEditors.PanelControl();
            this.treeListCommonModifers = new DevExpress.XtraTreeList.TreeList();
            this.colProduct = new DevExpress.XtraTreeList.Columns.TreeListColumn();
            this.colCount = new DevExpress.XtraTreeList.Columns.TreeListColumn();
            this.colPrice = new DevExpress.XtraTreeList.Columns.TreeListColumn();
            this.colMin = new DevExpress.XtraTreeList.Columns.TreeListColumn();
            this.colMax = new DevExpress.XtraTreeList.Columns.TreeListColumn();
            this.colSum = new DevExpress.XtraTreeList.Columns.TreeListColumn();
            this.commonItemsBindingSource = new System.Windows.Forms.BindingSource();
            this.spinEditCount = new DevExpress.XtraEditors.Repository.RepositoryItemSpinEdit();
            this.mainScrollableControl = new DevExpress.XtraEditors.XtraScrollableControl();
            this.labelResultSum = new DevExpress.XtraEditors.LabelControl();
            this.panelControlTopAndBottomProduct = new DevExpress.XtraEditors.PanelControl();
            this.panelBottomProduct = new DevExpress.XtraEditors.PanelControl();
            this.treeListBottomProductModifiers = new DevExpress.XtraTreeList.TreeList();
            this.colProductForBottom = new DevExpress.XtraTreeList.Columns.TreeListColumn();
            this.colCountForBottom = new DevExpress.XtraTreeList.Columns.TreeListColumn();
            this.colPriceForBottom = new DevExpress.XtraTreeList.Columns.TreeListColumn();
            this.colMinForBottom = new DevExpress.XtraTreeList.Columns.TreeListColumn();
            this.colMaxForBottom = new DevExpress.XtraTreeList.Columns.TreeListColumn();
            this.colSumForBottom = new DevExpress.XtraTreeList.Columns.TreeListColumn();
            this.bottomProductSpecificModifiersBindingSource = new System.Windows.Forms.BindingSource();
            this.spinEditCountForBottom = new DevExpress.XtraEditors.Repository.RepositoryItemSpinEdit();
            this.panelBottomProductHeader = new DevExpress.XtraEditors.PanelControl();
            this.labelBottomProductTotalModifiers = new DevExpress.XtraEditors.LabelControl();
            this.labelControl4 = new DevExpress.XtraEditors.LabelControl();
            this.brarovoLookUpBottomProductSelector = new Brarovo.UI.Common.Controls.BrarovoLookUpEdit.BrarovoLookUpEditControl();
            this.availableProductsForPieceBindingSource = new System.Windows.Forms.BindingSource();
            this.labelControl2 = new DevExpress.XtraEditors.LabelControl();
            this.panelControlTopProductModifiers = new DevExpress.XtraEditors.PanelControl();
            this.treeListTopProductModifiers = new DevExpress.XtraTreeList.TreeList();
            this.colProductForTop = new DevExpress.XtraTreeList.Columns.TreeListColumn();
            this.colCountForTop = new DevExpress.XtraTreeList.Columns.TreeListColumn();
            this.colPriceForTop = new DevExpress.XtraTreeList.Columns.TreeListColumn();
            this.colMinForTop = new DevExpress.XtraTreeList.Columns.TreeListColumn();
            this.colMaxForTop = new DevExpress.XtraTreeList.Columns.TreeListColumn();
            this.colSumForTop = new DevExpress.XtraTreeList.Columns.TreeListColumn();
            this.topProductSpecificModifiersBindingSource = new System.Windows.Forms.BindingSource();
            this.spinEditCountForTop = new DevExpress.XtraEditors.Repository.RepositoryItemSpinEdit();
            this.panelTopProductHeader = new DevExpress.XtraEditors.PanelControl();
            this.labelControl3 = new DevExpress.XtraEditors.LabelControl();
            this.brarovoLookUpTopProductSelecor = new Brarovo.UI.Common.Controls.BrarovoLookUpEdit.BrarovoLookUpEditControl();
            this.labelTopProduct = new DevExpress.XtraEditors.LabelControl();
            this.labelTopProductTotalModifiers = new DevExpress.XtraEditors.LabelControl();
            this.panelCommonModifiers = new DevExpress.XtraEditors.PanelControl();
            this.labelControl5 = new DevExpress.XtraEditors.LabelControl();
            this.errorProvider = new DevExpress.XtraEditors.DXErrorProvider.DXErrorProvider();
            ((System.ComponentModel.ISupportInitialize)(this.panelHeader)).BeginInit();
            this.panelHeader.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.lookUpProductSize.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.bindingSource)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.availableSizesBindingSource)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.panelData)).BeginInit();
            this.panelData.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.treeListCommonModifers)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.commonItemsBindingSource)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.spinEditCount)).BeginInit();
            this.mainScrollableControl.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.panelControlTopAndBottomProduct)).BeginInit();
            this.panelControlTopAndBottomProduct.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.panelBottomProduct)).BeginInit();
            this.panelBottomProduct.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.treeListBottomProductModifiers)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.bottomProductSpecificModifiersBindingSource)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.spinEditCountForBottom)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.panelBottomProductHeader)).BeginInit();
            this.panelBottomProductHeader.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.brarovoLookUpBottomProductSelector.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.availableProductsForPieceBindingSource)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.panelControlTopProductModifiers)).BeginInit();
            this.panelControlTopProductModifiers.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.treeListTopProductModifiers)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.topProductSpecificModifiersBindingSource)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.spinEditCountForTop)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.panelTopProductHeader)).BeginInit();
            this.panelTopProductHeader.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.brarovoLookUpTopProductSelecor.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.panelCommonModifiers)).BeginInit();
            this.panelCommonModifiers.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.errorProvider)).BeginInit();
            this.SuspendLayout();
            //
            // panelHeader
            //
            this.panelHeader.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.panelHeader.Controls.Add(this.labelControl1);
            this.panelHeader.Controls.Add(this.lookUpProductSize);
            this.panelHeader.Controls.Add(this.labelItemProductName);
            resources.ApplyResources(this.panelHeader, "panelHeader");
            this.panelHeader.Name = "panelHeader";
            //
            // labelControl1
            //
            resources.ApplyResources(this.labelControl1, "labelControl1");
            this.labelControl1.Name = "labelControl1";
            //
            // lookUpProductSize
            //
            this.lookUpProductSize.DataBindings.Add(new System.Windows.Forms.Binding("EditValue", this.bindingSource, "SelectedSize", true, System.Windows.Forms.DataSourceUpdateMode.OnPropertyChanged));
            this.lookUpProductSize.DataBindings.Add(new System.Windows.Forms.Binding("Enabled", this.bindingSource, "SizeCanBeChanged", true));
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
            this.lookUpProductSize.Properties.NullText = resources.GetString("lookUpProductSize.Properties.NullText");
            this.lookUpProductSize.Properties.ReadOnly = false;
            //
            // bindingSource
            //
            this.bindingSource.DataSource = typeof(Brarovo.Plugin.Delivery.Delivery.DeliveryEditor.Modifiers.ModifiersEditViewModel);
            //
            // availableSizesBindingSource
            //
            this.availableSizesBindingSource.DataMember = "AvailableSizes";
            this.availableSizesBindingSource.DataSource = this.bindingSource;
            //
            // labelItemProductName
            //
            this.labelItemProductName.Appearance.BackColor = ((System.Drawing.Color)(resources.GetObject("labelItemProductName.Appearance.BackColor")));
            this.labelItemProductName.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("labelItemProductName.Appearance.Font")));
            this.labelItemProductName.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            resources.ApplyResources(this.labelItemProductName, "labelItemProductName");
            this.labelItemProductName.DataBindings.Add(new System.Windows.Forms.Binding("Text", this.bindingSource, "HeaderLabelText", true));
            this.labelItemProductName.Name = "labelItemProductName";
            //
            // labelModifersTotal
            //
            this.labelModifersTotal.Appearance.BackColor = ((System.Drawing.Color)(resources.GetObject("labelModifersTotal.Appearance.BackColor")));
            this.labelModifersTotal.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("labelModifersTotal.Appearance.Font")));
            this.labelModifersTotal.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            resources.ApplyResources(this.labelModifersTotal, "labelModifersTotal");
            this.labelModifersTotal.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.labelModifersTotal.DataBindings.Add(new System.Windows.Forms.Binding("Text", this.bindingSource, "CommonModifersTotal", true));
            this.labelModifersTotal.Name = "labelModifersTotal";
            //
            // panelData
            //
            this.panelData.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.panelData.Controls.Add(this.treeListCommonModifers);
            this.panelData.DataBindings.Add(new System.Windows.Forms.Binding("Dock", this.bindingSource, "CommonModifiersDockStyle", true, System.Windows.Forms.DataSourceUpdateMode.OnPropertyChanged));
            resources.ApplyResources(this.panelData, "panelData");
            this.panelData.Name = "panelData";
            //
            // treeListCommonModifers
            //
            this.treeListCommonModifers.Columns.AddRange(new DevExpress.XtraTreeList.Columns.TreeListColumn[] {
            this.colProduct,
            this.colCount,
            this.colPrice,
            this.colMin,
            this.colMax,
            this.colSum});
            this.treeListCommonModifers.DataSource = this.commonItemsBindingSource;
            resources.ApplyResources(this.treeListCommonModifers, "treeListCommonModifers");
            this.treeListCommonModifers.KeyFieldName = "Id";
            this.treeListCommonModifers.Name = "treeListCommonModifers";
            this.treeListCommonModifers.ParentFieldName = "ParentId";
            this.treeListCommonModifers.RepositoryItems.AddRange(new DevExpress.XtraEditors.Repository.RepositoryItem[] {
            this.spinEditCount});
            this.treeListCommonModifers.CustomNodeCellEdit += new DevExpress.XtraTreeList.GetCustomNodeCellEditEventHandler(this.treeListModifers_CustomNodeCellEdit);
            this.treeListCommonModifers.GetNodeDisplayValue += new DevExpress.XtraTreeList.GetNodeDisplayValueEventHandler(this.treeListModifers_GetNodeDisplayValue);
            this.treeListCommonModifers.ShownEditor += new System.EventHandler(this.treeListModifers_ShownEditor);
            this.treeListCommonModifers.CustomDrawNodeCell += new DevExpress.XtraTreeList.CustomDrawNodeCellEventHandler(this.treeListModifers_CustomDrawNodeCell);
            this.treeListCommonModifers.ShowingEditor += new System.ComponentModel.CancelEventHandler(this.treeListModifers_ShowingEditor);
            //
            // colProduct
            //
            resources.ApplyResources(this.colProduct, "colProduct");
            this.colProduct.FieldName = "ProductTreeEntity";
            this.colProduct.Name = "colProduct";
            this.colProduct.OptionsColumn.AllowEdit = false;
            this.colProduct.OptionsColumn.AllowSort = false;
            this.colProduct.OptionsColumn.ReadOnly = true;
            //
            // colCount
            //
            this.colCount.AppearanceCell.BackColor = ((System.Drawing.Color)(resources.GetObject("colCount.AppearanceCell.BackColor")));
            this.colCount.AppearanceCell.Options.UseBackColor = true;
            this.colCount.AppearanceHeader.Font = ((System.Drawing.Font)(resources.GetObject("colCount.AppearanceHeader.Font")));
            this.colCount.AppearanceHeader.Options.UseFont = true;
            resources.ApplyResources(this.colCount, "colCount");
            this.colCount.FieldName = "Amount";
            this.colCount.Format.FormatString = "n0";
            this.colCount.Format.FormatType = DevExpress.Utils.FormatType.Numeric;
            this.colCount.Name = "colCount";
            this.colCount.OptionsColumn.AllowSort = false;
            //
            // colPrice
            //
            resources.ApplyResources(this.colPrice, "colPrice");
            this.colPrice.FieldName = "Price";
            this.colPrice.Format.FormatString = "n2";
            this.colPrice.Format.FormatType = DevExpress.Utils.FormatType.Numeric;
            this.colPrice.Name = "colPrice";
            this.colPrice.OptionsColumn.AllowEdit = false;
            this.colPrice.OptionsColumn.AllowSort = false;
            this.colPrice.OptionsColumn.ReadOnly = true;
            //
            // colMin
            //
            resources.ApplyResources(this.colMin, "colMin");
            this.colMin.FieldName = "Min";
            this.colMin.Format.FormatType = DevExpress.Utils.FormatType.Numeric;
            this.colMin.Name = "colMin";
            this.colMin.OptionsColumn.AllowEdit = false;
            this.colMin.OptionsColumn.AllowSort = false;
            this.colMin.OptionsColumn.ReadOnly = true;
            //
            // colMax
            //
            resources.ApplyResources(this.colMax, "colMax");
            this.colMax.FieldName = "Max";
            this.colMax.Format.FormatType = DevExpress.Utils.FormatType.Numeric;
            this.colMax.Name = "colMax";
            this.colMax.OptionsColumn.AllowEdit = false;
            this.colMax.OptionsColumn.AllowSort = false;
            this.colMax.OptionsColumn.ReadOnly = true;
            //
            // colSum
            //
            resources.ApplyResources(this.colSum, "colSum");
            this.colSum.FieldName = "Sum";
            this.colSum.Format.FormatString = "n2";
            this.colSum.Format.FormatType = DevExpress.Utils.FormatType.Numeric;
            this.colSum.Name = "colSum";
            this.colSum.OptionsColumn.AllowEdit = false;
            this.colSum.OptionsColumn.AllowSort = false;
            this.colSum.OptionsColumn.ReadOnly = true;
            //
            // commonItemsBindingSource
            //
            this.commonItemsBindingSource.DataMember = "CommonModifiers";
            this.commonItemsBindingSource.DataSource = this.bindingSource;
            //
            // spinEditCount
            //
            resources.ApplyResources(this.spinEditCount, "spinEditCount");
            this.spinEditCount.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton()});
            this.spinEditCount.DisplayFormat.FormatString = "n0";
            this.spinEditCount.DisplayFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            this.spinEditCount.EditFormat.FormatString = "n0";
            this.spinEditCount.EditFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            this.spinEditCount.Mask.EditMask = resources.GetString("spinEditCount.Mask.EditMask");
            this.spinEditCount.AllowNullInput = DevExpress.Utils.DefaultBoolean.False;
            this.spinEditCount.Name = "spinEditCount";
            //
            // mainScrollableControl
            //
            this.mainScrollableControl.Controls.Add(this.labelResultSum);
            this.mainScrollableControl.Controls.Add(this.panelControlTopAndBottomProduct);
            this.mainScrollableControl.Controls.Add(this.panelData);
            this.mainScrollableControl.Controls.Add(this.panelCommonModifiers);
            resources.ApplyResources(this.mainScrollableControl, "mainScrollableControl");
            this.mainScrollableControl.Name = "mainScrollableControl";
            //
            // labelResultSum
            //
            this.labelResultSum.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("labelResultSum.Appearance.Font")));
            this.labelResultSum.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            resources.ApplyResources(this.labelResultSum, "labelResultSum");
            this.labelResultSum.DataBindings.Add(new System.Windows.Forms.Binding("Text", this.bindingSource, "ResultSumByAllModifiers", true, System.Windows.Forms.DataSourceUpdateMode.OnPropertyChanged));
            this.labelResultSum.DataBindings.Add(new System.Windows.Forms.Binding("Visible", this.bindingSource, "IsCompound", true));
            this.labelResultSum.Name = "labelResultSum";
            //
            // panelControlTopAndBottomProduct
            //
            this.panelControlTopAndBottomProduct.Controls.Add(this.panelBottomProduct);
            this.panelControlTopAndBottomProduct.Controls.Add(this.panelBottomProductHeader);
            this.panelControlTopAndBottomProduct.Controls.Add(this.panelControlTopProductModifiers);
            this.panelControlTopAndBottomProduct.Controls.Add(this.panelTopProductHeader);
            this.panelControlTopAndBottomProduct.DataBindings.Add(new System.Windows.Forms.Binding("Visible", this.bindingSource, "IsCompound", true));
            resources.ApplyResources(this.panelControlTopAndBottomProduct, "panelControlTopAndBottomProduct");
            this.panelControlTopAndBottomProduct.Name = "panelControlTopAndBottomProduct";
            //
            // panelBottomProduct
            //
            this.panelBottomProduct.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.panelBottomProduct.Controls.Add(this.treeListBottomProductModifiers);
            this.panelBottomProduct.DataBindings.Add(new System.Windows.Forms.Binding("Visible", this.bindingSource, "IsSplitted", true));
            resources.ApplyResources(this.panelBottomProduct, "panelBottomProduct");
            this.panelBottomProduct.Name = "panelBottomProduct";
            //
            // treeListBottomProductModifiers
            //
            this.treeListBottomProductModifiers.Columns.AddRange(new DevExpress.XtraTreeList.Columns.TreeListColumn[] {
            this.colProductForBottom,
            this.colCountForBottom,
            this.colPriceForBottom,
            this.colMinForBottom,
            this.colMaxForBottom,
            this.colSumForBottom});
            this.treeListBottomProductModifiers.DataSource = this.bottomProductSpecificModifiersBindingSource;
            resources.ApplyResources(this.treeListBottomProductModifiers, "treeListBottomProductModifiers");
            this.treeListBottomProductModifiers.KeyFieldName = "Id";
            this.treeListBottomProductModifiers.Name = "treeListBottomProductModifiers";
            this.treeListBottomProductModifiers.ParentFieldName = "ParentId";
            this.treeListBottomProductModifiers.RepositoryItems.AddRange(new DevExpress.XtraEditors.Repository.RepositoryItem[] {
            this.spinEditCountForBottom});
            this.treeListBottomProductModifiers.CustomNodeCellEdit += new DevExpress.XtraTreeList.GetCustomNodeCellEditEventHandler(this.treeListModifers_CustomNodeCellEdit);
            this.treeListBottomProductModifiers.GetNodeDisplayValue += new DevExpress.XtraTreeList.GetNodeDisplayValueEventHandler(this.treeListModifers_GetNodeDisplayValue);
            this.treeListBottomProductModifiers.ShownEditor += new System.EventHandler(this.treeListModifers_ShownEditor);
            this.treeListBottomProductModifiers.CustomDrawNodeCell += new DevExpress.XtraTreeList.CustomDrawNodeCellEventHandler(this.treeListModifers_CustomDrawNodeCell);
            this.treeListBottomProductModifiers.ShowingEditor += new System.ComponentModel.CancelEventHandler(this.treeListModifers_ShowingEditor);
            //
            // colProductForBottom
            //
            resources.ApplyResources(this.colProductForBottom, "colProductForBottom");
            this.colProductForBottom.FieldName = "ProductTreeEntity";
            this.colProductForBottom.Name = "colProductForBottom";
            this.colProductForBottom.OptionsColumn.AllowEdit = false;
            this.colProductForBottom.OptionsColumn.AllowSort = false;
            this.colProductForBottom.OptionsColumn.ReadOnly = true;
            //
            // colCountForBottom
            //
            this.colCountForBottom.AppearanceCell.BackColor = ((System.Drawing.Color)(resources.GetObject("colCountForBottom.AppearanceCell.BackColor")));
            this.colCountForBottom.AppearanceCell.Options.UseBackColor = true;
            this.colCountForBottom.AppearanceHeader.Font = ((System.Drawing.Font)(resources.GetObject("colCountForBottom.AppearanceHeader.Font")));
            this.colCountForBottom.AppearanceHeader.Options.UseFont = true;
            resources.ApplyResources(this.colCountForBottom, "colCountForBottom");
            this.colCountForBottom.FieldName = "Amount";
            this.colCountForBottom.Format.FormatString = "n0";
            this.colCountForBottom.Format.FormatType = DevExpress.Utils.FormatType.Numeric;
            this.colCountForBottom.Name = "colCountForBottom";
            this.colCountForBottom.OptionsColumn.AllowSort = false;
            //
            // colPriceForBottom
            //
            resources.ApplyResources(this.colPriceForBottom, "colPriceForBottom");
            this.colPriceForBottom.FieldName = "Price";
            this.colPriceForBottom.Format.FormatString = "n2";
            this.colPriceForBottom.Format.FormatType = DevExpress.Utils.FormatType.Numeric;
            this.colPriceForBottom.Name = "colPriceForBottom";
            this.colPriceForBottom.OptionsColumn.AllowEdit = false;
            this.colPriceForBottom.OptionsColumn.AllowSort = false;
            this.colPriceForBottom.OptionsColumn.ReadOnly = true;
            //
            // colMinForBottom
            //
            resources.ApplyResources(this.colMinForBottom, "colMinForBottom");
            this.colMinForBottom.FieldName = "Min";
            this.colMinForBottom.Format.FormatType = DevExpress.Utils.FormatType.Numeric;
            this.colMinForBottom.Name = "colMinForBottom";
            this.colMinForBottom.OptionsColumn.AllowEdit = false;
            this.colMinForBottom.OptionsColumn.AllowSort = false;
            this.colMinForBottom.OptionsColumn.ReadOnly = true;
            //
            // colMaxForBottom
            //
            resources.ApplyResources(this.colMaxForBottom, "colMaxForBottom");
            this.colMaxForBottom.FieldName = "Max";
            this.colMaxForBottom.Format.FormatType = DevExpress.Utils.FormatType.Numeric;
            this.colMaxForBottom.Name = "colMaxForBottom";
            this.colMaxForBottom.OptionsColumn.AllowEdit = false;
            this.colMaxForBottom.OptionsColumn.AllowSort = false;
            this.colMaxForBottom.OptionsColumn.ReadOnly = true;
            //
            // colSumForBottom
            //
            resources.ApplyResources(this.colSumForBottom, "colSumForBottom");
            this.colSumForBottom.FieldName = "Sum";
            this.colSumForBottom.Format.FormatString = "n2";
            this.colSumForBottom.Format.FormatType = DevExpress.Utils.FormatType.Numeric;
            this.colSumForBottom.Name = "colSumForBottom";
            this.colSumForBottom.OptionsColumn.AllowEdit = false;
            this.colSumForBottom.OptionsColumn.AllowSort = false;
            this.colSumForBottom.OptionsColumn.ReadOnly = true;
            //
            // bottomProductSpecificModifiersBindingSource
            //
            this.bottomProductSpecificModifiersBindingSource.DataMember = "BottomProductSpecificModifiers";
            this.bottomProductSpecificModifiersBindingSource.DataSource = this.bindingSource;
            //
            // spinEditCountForBottom
            //
            resources.ApplyResources(this.spinEditCountForBottom, "spinEditCountForBottom");
            this.spinEditCountForBottom.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton()});
            this.spinEditCountForBottom.DisplayFormat.FormatString = "n0";
            this.spinEditCountForBottom.DisplayFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            this.spinEditCountForBottom.EditFormat.FormatString = "n0";
            this.spinEditCountForBottom.EditFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            this.spinEditCountForBottom.Mask.EditMask = resources.GetString("spinEditCountForBottom.Mask.EditMask");
            this.spinEditCountForBottom.AllowNullInput = DevExpress.Utils.DefaultBoolean.False;
            this.spinEditCountForBottom.Name = "spinEditCountForBottom";
            //
            // panelBottomProductHeader
            //
            this.panelBottomProductHeader.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.panelBottomProductHeader.Controls.Add(this.labelBottomProductTotalModifiers);
            this.panelBottomProductHeader.Controls.Add(this.labelControl4);
            this.panelBottomProductHeader.Controls.Add(this.brarovoLookUpBottomProductSelector);
            this.panelBottomProductHeader.Controls.Add(this.labelControl2);
            this.panelBottomProductHeader.DataBindings.Add(new System.Windows.Forms.Binding("Visible", this.bindingSource, "IsSplitted", true));
            resources.ApplyResources(this.panelBottomProductHeader, "panelBottomProductHeader");
            this.panelBottomProductHeader.Name = "panelBottomProductHeader";
            //
            // labelBottomProductTotalModifiers
            //
            this.labelBottomProductTotalModifiers.Appearance.BackColor = ((System.Drawing.Color)(resources.GetObject("labelBottomProductTotalModifiers.Appearance.BackColor")));
            this.labelBottomProductTotalModifiers.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("labelBottomProductTotalModifiers.Appearance.Font")));
            this.labelBottomProductTotalModifiers.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            resources.ApplyResources(this.labelBottomProductTotalModifiers, "labelBottomProductTotalModifiers");
            this.labelBottomProductTotalModifiers.DataBindings.Add(new System.Windows.Forms.Binding("Text", this.bindingSource, "BottomProductModifersTotal", true));
            this.labelBottomProductTotalModifiers.Name = "labelBottomProductTotalModifiers";
            //
            // labelControl4
            //
            this.labelControl4.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("labelControl4.Appearance.Font")));
            resources.ApplyResources(this.labelControl4, "labelControl4");
            this.labelControl4.Name = "labelControl4";
            //
            // brarovoLookUpBottomProductSelector
            //
            this.brarovoLookUpBottomProductSelector.DataBindings.Add(new System.Windows.Forms.Binding("EditValue", this.bindingSource, "BottomEditableProduct", true));
            this.brarovoLookUpBottomProductSelector.DataBindings.Add(new System.Windows.Forms.Binding("Enabled", this.bindingSource, "AllowEditModifiers", true, System.Windows.Forms.DataSourceUpdateMode.OnPropertyChanged));
            resources.ApplyResources(this.brarovoLookUpBottomProductSelector, "brarovoLookUpBottomProductSelector");
            this.brarovoLookUpBottomProductSelector.Name = "brarovoLookUpBottomProductSelector";
            this.brarovoLookUpBottomProductSelector.Properties.Appearance.Options.UseFont = true;
            this.brarovoLookUpBottomProductSelector.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(((DevExpress.XtraEditors.Controls.ButtonPredefines)(resources.GetObject("brarovoLookUpBottomProductSelector.Properties.Buttons"))), resources.GetString("brarovoLookUpBottomProductSelector.Properties.Buttons1"), ((int)(resources.GetObject("brarovoLookUpBottomProductSelector.Properties.Buttons2"))), ((bool)(resources.GetObject("brarovoLookUpBottomProductSelector.Properties.Buttons3"))), ((bool)(resources.GetObject("brarovoLookUpBottomProductSelector.Properties.Buttons4"))), ((bool)(resources.GetObject("brarovoLookUpBottomProductSelector.Properties.Buttons5"))), ((DevExpress.XtraEditors.ImageLocation)(resources.GetObject("brarovoLookUpBottomProductSelector.Properties.Buttons6"))), ((System.Drawing.Image)(resources.GetObject("brarovoLookUpBottomProductSelector.Properties.Buttons7"))), new DevExpress.Utils.KeyShortcut(System.Windows.Forms.Keys.None), serializableAppearanceObject2, resources.GetString("brarovoLookUpBottomProductSelector.Properties.Buttons8"), resources.GetObject("brarovoLookUpBottomProductSelector.Properties.Buttons9"), ((DevExpress.Utils.SuperToolTip)(resources.GetObject("brarovoLookUpBottomProductSelector.Properties.Buttons10"))), ((bool)(resources.GetObject("brarovoLookUpBottomProductSelector.Properties.Buttons11"))))});
            this.brarovoLookUpBottomProductSelector.Properties.Columns.AddRange(new DevExpress.XtraEditors.Controls.LookUpColumnInfo[] {
            new DevExpress.XtraEditors.Controls.LookUpColumnInfo(resources.GetString("brarovoLookUpBottomProductSelector.Properties.Columns"), resources.GetString("brarovoLookUpBottomProductSelector.Properties.Columns1"))});
            this.brarovoLookUpBottomProductSelector.Properties.DataModel = null;
            this.brarovoLookUpBottomProductSelector.Properties.DataSource = this.availableProductsForPieceBindingSource;
            this.brarovoLookUpBottomProductSelector.Properties.NullText = resources.GetString("brarovoLookUpBottomProductSelector.Properties.NullText");
            this.brarovoLookUpBottomProductSelector.Properties.ReadOnly = false;
            //
            // availableProductsForPieceBindingSource
            //
            this.availableProductsForPieceBindingSource.DataMember = "AvailableProductsForPiece";
            this.availableProductsForPieceBindingSource.DataSource = this.bindingSource;
            //
            // labelControl2
            //
            resources.ApplyResources(this.labelControl2, "labelControl2");
            this.labelControl2.Name = "labelControl2";
            //
            // panelControlTopProductModifiers
            //
            this.panelControlTopProductModifiers.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.panelControlTopProductModifiers.Controls.Add(this.treeListTopProductModifiers);
            this.panelControlTopProductModifiers.DataBindings.Add(new System.Windows.Forms.Binding("Dock", this.bindingSource, "TopModifiersDockStyle", true));
            resources.ApplyResources(this.panelControlTopProductModifiers, "panelControlTopProductModifiers");
            this.panelControlTopProductModifiers.Name = "panelControlTopProductModifiers";
            //
            // treeListTopProductModifiers
            //
            this.treeListTopProductModifiers.Columns.AddRange(new DevExpress.XtraTreeList.Columns.TreeListColumn[] {
            this.colProductForTop,
            this.colCountForTop,
            this.colPriceForTop,
            this.colMinForTop,
            this.colMaxForTop,
            this.colSumForTop});
            this.treeListTopProductModifiers.DataSource = this.topProductSpecificModifiersBindingSource;
            resources.ApplyResources(this.treeListTopProductModifiers, "treeListTopProductModifiers");
            this.treeListTopProductModifiers.KeyFieldName = "Id";
            this.treeListTopProductModifiers.Name = "treeListTopProductModifiers";
            this.treeListTopProductModifiers.ParentFieldName = "ParentId";
            this.treeListTopProductModifiers.RepositoryItems.AddRange(new DevExpress.XtraEditors.Repository.RepositoryItem[] {
            this.spinEditCountForTop});
            this.treeListTopProductModifiers.CustomNodeCellEdit += new DevExpress.XtraTreeList.GetCustomNodeCellEditEventHandler(this.treeListModifers_CustomNodeCellEdit);
            this.treeListTopProductModifiers.GetNodeDisplayValue += new DevExpress.XtraTreeList.GetNodeDisplayValueEventHandler(this.treeListModifers_GetNodeDisplayValue);
            this.treeListTopProductModifiers.ShownEditor += new System.EventHandler(this.treeListModifers_ShownEditor);
            this.treeListTopProductModifiers.CustomDrawNodeCell += new DevExpress.XtraTreeList.CustomDrawNodeCellEventHandler(this.treeListModifers_CustomDrawNodeCell);
            this.treeListTopProductModifiers.ShowingEditor += new System.ComponentModel.CancelEventHandler(this.treeListModifers_ShowingEditor);
            //
            // colProductForTop
            //
            resources.ApplyResources(this.colProductForTop, "colProductForTop");
            this.colProductForTop.FieldName = "ProductTreeEntity";
            this.colProductForTop.Name = "colProductForTop";
            this.colProductForTop.OptionsColumn.AllowEdit = false;
            this.colProductForTop.OptionsColumn.AllowSort = false;
            this.colProductForTop.OptionsColumn.ReadOnly = true;
            //
            // colCountForTop
            //
            this.colCountForTop.AppearanceCell.BackColor = ((System.Drawing.Color)(resources.GetObject("colCountForTop.AppearanceCell.BackColor")));
            this.colCountForTop.AppearanceCell.Options.UseBackColor = true;
            this.colCountForTop.AppearanceHeader.Font = ((System.Drawing.Font)(resources.GetObject("colCountForTop.AppearanceHeader.Font")));
            this.colCountForTop.AppearanceHeader.Options.UseFont = true;
            resources.ApplyResources(this.colCountForTop, "colCountForTop");
            this.colCountForTop.FieldName = "Amount";
            this.colCountForTop.Format.FormatString = "n0";
            this.colCountForTop.Format.FormatType = DevExpress.Utils.FormatType.Numeric;
            this.colCountForTop.Name = "colCountForTop";
            this.colCountForTop.OptionsColumn.AllowSort = false;
            //
            // colPriceForTop
            //
            resources.ApplyResources(this.colPriceForTop, "colPriceForTop");
            this.colPriceForTop.FieldName = "Price";
            this.colPriceForTop.Format.FormatString = "n2";
            this.colPriceForTop.Format.FormatType = DevExpress.Utils.FormatType.Numeric;
            this.colPriceForTop.Name = "colPriceForTop";
            this.colPriceForTop.OptionsColumn.AllowEdit = false;
            this.colPriceForTop.OptionsColumn.AllowSort = false;
            this.colPriceForTop.OptionsColumn.ReadOnly = true;
            //
            // colMinForTop
            //
            resources.ApplyResources(this.colMinForTop, "colMinForTop");
            this.colMinForTop.FieldName = "Min";
            this.colMinForTop.Format.FormatType = DevExpress.Utils.FormatType.Numeric;
            this.colMinForTop.Name = "colMinForTop";
            this.colMinForTop.OptionsColumn.AllowEdit = false;
            this.colMinForTop.OptionsColumn.AllowSort = false;
            this.colMinForTop.OptionsColumn.ReadOnly = true;
            //
            // colMaxForTop
            //
            resources.ApplyResources(this.colMaxForTop, "colMaxForTop");
            this.colMaxForTop.FieldName = "Max";
            this.colMaxForTop.Format.FormatType = DevExpress.Utils.FormatType.Numeric;
            this.colMaxForTop.Name = "colMaxForTop";
            this.colMaxForTop.OptionsColumn.AllowEdit = false;
            this.colMaxForTop.OptionsColumn.AllowSort = false;
            this.colMaxForTop.OptionsColumn.ReadOnly = true;
            //
            // colSumForTop
            //
            resources.ApplyResources(this.colSumForTop, "colSumForTop");
            this.colSumForTop.FieldName = "Sum";
            this.colSumForTop.Format.FormatString = "n2";
            this.colSumForTop.Format.FormatType = DevExpress.Utils.FormatType.Numeric;
            this.colSumForTop.Name = "colSumForTop";
            this.colSumForTop.OptionsColumn.AllowEdit = false;
            this.colSumForTop.OptionsColumn.AllowSort = false;
            this.colSumForTop.OptionsColumn.ReadOnly = true;
            //
            // topProductSpecificModifiersBindingSource
            //
            this.topProductSpecificModifiersBindingSource.DataMember = "TopProductSpecificModifiers";
            this.topProductSpecificModifiersBindingSource.DataSource = this.bindingSource;
            //
            // spinEditCountForTop
            //
            resources.ApplyResources(this.spinEditCountForTop, "spinEditCountForTop");
            this.spinEditCountForTop.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton()});
            this.spinEditCountForTop.DisplayFormat.FormatString = "n0";
            this.spinEditCountForTop.DisplayFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            this.spinEditCountForTop.EditFormat.FormatString = "n0";
            this.spinEditCountForTop.EditFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            this.spinEditCountForTop.Mask.EditMask = resources.GetString("spinEditCountForTop.Mask.EditMask");
            this.spinEditCountForTop.AllowNullInput = DevExpress.Utils.DefaultBoolean.False;
            this.spinEditCountForTop.Name = "spinEditCountForTop";
            //
            // panelTopProductHeader
            //
            this.panelTopProductHeader.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.panelTopProductHeader.Controls.Add(this.labelControl3);
            this.panelTopProductHeader.Controls.Add(this.brarovoLookUpTopProductSelecor);
            this.panelTopProductHeader.Controls.Add(this.labelTopProduct);
            this.panelTopProductHeader.Controls.Add(this.labelTopProductTotalModifiers);
            resources.ApplyResources(this.panelTopProductHeader, "panelTopProductHeader");
            this.panelTopProductHeader.Name = "panelTopProductHeader";
            //
            // labelControl3
            //
            this.labelControl3.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("labelControl3.Appearance.Font")));
            resources.ApplyResources(this.labelControl3, "labelControl3");
            this.labelControl3.DataBindings.Add(new System.Windows.Forms.Binding("Visible", this.bindingSource, "IsSplitted", true));
            this.labelControl3.Name = "labelControl3";
            //
            // brarovoLookUpTopProductSelecor
            //
            this.brarovoLookUpTopProductSelecor.DataBindings.Add(new System.Windows.Forms.Binding("EditValue", this.bindingSource, "TopEditableProduct", true));
            this.brarovoLookUpTopProductSelecor.DataBindings.Add(new System.Windows.Forms.Binding("Enabled", this.bindingSource, "AllowEditModifiers", true, System.Windows.Forms.DataSourceUpdateMode.OnPropertyChanged));
            resources.ApplyResources(this.brarovoLookUpTopProductSelecor, "brarovoLookUpTopProductSelecor");
            this.brarovoLookUpTopProductSelecor.Name = "brarovoLookUpTopProductSelecor";
            this.brarovoLookUpTopProductSelecor.Properties.Appearance.Options.UseFont = true;
            this.brarovoLookUpTopProductSelecor.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(((DevExpress.XtraEditors.Controls.ButtonPredefines)(resources.GetObject("brarovoLookUpTopProductSelecor.Properties.Buttons"))), resources.GetString("brarovoLookUpTopProductSelecor.Properties.Buttons1"), ((int)(resources.GetObject("brarovoLookUpTopProductSelecor.Properties.Buttons2"))), ((bool)(resources.GetObject("brarovoLookUpTopProductSelecor.Properties.Buttons3"))), ((bool)(resources.GetObject("brarovoLookUpTopProductSelecor.Properties.Buttons4"))), ((bool)(resources.GetObject("brarovoLookUpTopProductSelecor.Properties.Buttons5"))), ((DevExpress.XtraEditors.ImageLocation)(resources.GetObject("brarovoLookUpTopProductSelecor.Properties.Buttons6"))), ((System.Drawing.Image)(resources.GetObject("brarovoLookUpTopProductSelecor.Properties.Buttons7"))), new DevExpress.Utils.KeyShortcut(System.Windows.Forms.Keys.None), serializableAppearanceObject3, resources.GetString("brarovoLookUpTopProductSelecor.Properties.Buttons8"), resources.GetObject("brarovoLookUpTopProductSelecor.Properties.Buttons9"), ((DevExpress.Utils.SuperToolTip)(resources.GetObject("brarovoLookUpTopProductSelecor.Properties.Buttons10"))), ((bool)(resources.GetObject("brarovoLookUpTopProductSelecor.Properties.Buttons11"))))});
            this.brarovoLookUpTopProductSelecor.Properties.Columns.AddRange(new DevExpress.XtraEditors.Controls.LookUpColumnInfo[] {
            new DevExpress.XtraEditors.Controls.LookUpColumnInfo(resources.GetString("brarovoLookUpTopProductSelecor.Properties.Columns"), resources.GetString("brarovoLookUpTopProductSelecor.Properties.Columns1"))});
            this.brarovoLookUpTopProductSelecor.Properties.DataModel = null;
            this.brarovoLookUpTopProductSelecor.Properties.DataSource = this.availableProductsForPieceBindingSource;
            this.brarovoLookUpTopProductSelecor.Properties.NullText = resources.GetString("brarovoLookUpTopProductSelecor.Properties.NullText");
            this.brarovoLookUpTopProductSelecor.Properties.ReadOnly = false;
            //
            // labelTopProduct
            //
            resources.ApplyResources(this.labelTopProduct, "labelTopProduct");
            this.labelTopProduct.Name = "labelTopProduct";
            //
            // labelTopProductTotalModifiers
            //
            this.labelTopProductTotalModifiers.Appearance.BackColor = ((System.Drawing.Color)(resources.GetObject("labelTopProductTotalModifiers.Appearance.BackColor")));
            this.labelTopProductTotalModifiers.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("labelTopProductTotalModifiers.Appearance.Font")));
            this.labelTopProductTotalModifiers.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            resources.ApplyResources(this.labelTopProductTotalModifiers, "labelTopProductTotalModifiers");
            this.labelTopProductTotalModifiers.DataBindings.Add(new System.Windows.Forms.Binding("Text", this.bindingSource, "TopProductModifersTotal", true));
            this.labelTopProductTotalModifiers.DataBindings.Add(new System.Windows.Forms.Binding("Visible", this.bindingSource, "IsSplitted", true));
            this.labelTopProductTotalModifiers.Name = "labelTopProductTotalModifiers";
            //
            // panelCommonModifiers
            //
            this.panelCommonModifiers.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.panelCommonModifiers.Controls.Add(this.labelControl5);
            this.panelCommonModifiers.Controls.Add(this.labelModifersTotal);
            resources.ApplyResources(this.panelCommonModifiers, "panelCommonModifiers");
            this.panelCommonModifiers.Name = "panelCommonModifiers";
            //
            // labelControl5
            //
            this.labelControl5.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("labelControl5.Appearance.Font")));
            resources.ApplyResources(this.labelControl5, "labelControl5");
            this.labelControl5.Name = "labelControl5";
            //
            // errorProvider
            //
            this.errorProvider.ContainerControl = this;
            //
            // DeliveryOrderModifersControl
            //
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.mainScrollableControl);
            this.Controls.Add(this.panelHeader);
            this.MinimumSize = new System.Drawing.Size(500, 300);
            this.Name = "DeliveryOrderModifersControl";
            ((System.ComponentModel.ISupportInitialize)(this.panelHeader)).EndInit();
            this.panelHeader.ResumeLayout(false);
            this.panelHeader.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.lookUpProductSize.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.bindingSource)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.availableSizesBindingSource)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.panelData)).EndInit();
            this.panelData.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.treeListCommonModifers)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.commonItemsBindingSource)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.spinEditCount)).EndInit();
            this.mainScrollableControl.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.panelControlTopAndBottomProduct)).EndInit();
            this.panelControlTopAndBottomProduct.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.panelBottomProduct)).EndInit();
            this.panelBottomProduct.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.treeListBottomProductModifiers)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.bottomProductSpecificModifiersBindingSource)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.spinEditCountForBottom)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.panelBottomProductHeader)).EndInit();
            this.panelBottomProductHeader.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.brarovoLookUpBottomProductSelector.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.availableProductsForPieceBindingSource)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.panelControlTopProductModifiers)).EndInit();
            this.panelControlTopProductModifiers.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.treeListTopProductModifiers)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.topProductSpecificModifiersBindingSource)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.spinEditCountForTop)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.panelTopProductHeader)).EndInit();
            this.panelTopProductHeader.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.brarovoLookUpTopProductSelecor.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.panelCommonModifiers)).EndInit();
            this.panelCommonModifiers.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.errorProvider)).EndInit();
            this.ResumeLayout(false);
        }

        private DevExpress.XtraEditors.PanelControl panelHeader;
        private DevExpress.XtraEditors.PanelControl panelData;
        private System.Windows.Forms.BindingSource bindingSource;
        private DevExpress.XtraEditors.LabelControl labelItemProductName;
        private DevExpress.XtraEditors.LabelControl labelModifersTotal;
        private System.Windows.Forms.BindingSource commonItemsBindingSource;
        private Brarovo.UI.Common.Controls.BrarovoLookUpEdit.BrarovoLookUpEditControl lookUpProductSize;
        private DevExpress.XtraEditors.LabelControl labelControl1;
        private System.Windows.Forms.BindingSource availableSizesBindingSource;
        private DevExpress.XtraEditors.XtraScrollableControl mainScrollableControl;
        private DevExpress.XtraEditors.LabelControl labelTopProduct;
        private Brarovo.UI.Common.Controls.BrarovoLookUpEdit.BrarovoLookUpEditControl brarovoLookUpTopProductSelecor;
        private DevExpress.XtraEditors.PanelControl panelTopProductHeader;
        private DevExpress.XtraTreeList.TreeList treeListCommonModifers;
        private DevExpress.XtraTreeList.Columns.TreeListColumn colProduct;
        private DevExpress.XtraTreeList.Columns.TreeListColumn colCount;
        private DevExpress.XtraTreeList.Columns.TreeListColumn colPrice;
        private DevExpress.XtraTreeList.Columns.TreeListColumn colMin;
        private DevExpress.XtraTreeList.Columns.TreeListColumn colMax;
        private DevExpress.XtraTreeList.Columns.TreeListColumn colSum;
        private DevExpress.XtraEditors.Repository.RepositoryItemSpinEdit spinEditCount;
        private DevExpress.XtraEditors.PanelControl panelControlTopAndBottomProduct;
        private DevExpress.XtraEditors.PanelControl panelControlTopProductModifiers;
        private DevExpress.XtraTreeList.TreeList treeListTopProductModifiers;
        private DevExpress.XtraTreeList.Columns.TreeListColumn colProductForTop;
        private DevExpress.XtraTreeList.Columns.TreeListColumn colCountForTop;
        private DevExpress.XtraTreeList.Columns.TreeListColumn colPriceForTop;
        private DevExpress.XtraTreeList.Columns.TreeListColumn colMinForTop;
        private DevExpress.XtraTreeList.Columns.TreeListColumn colMaxForTop;
        private DevExpress.XtraTreeList.Columns.TreeListColumn colSumForTop;
        private DevExpress.XtraEditors.Repository.RepositoryItemSpinEdit spinEditCountForTop;
        private DevExpress.XtraEditors.LabelControl labelTopProductTotalModifiers;
        private DevExpress.XtraEditors.PanelControl panelBottomProductHeader;
        private Brarovo.UI.Common.Controls.BrarovoLookUpEdit.BrarovoLookUpEditControl brarovoLookUpBottomProductSelector;
        private DevExpress.XtraEditors.LabelControl labelControl2;
        private DevExpress.XtraEditors.LabelControl labelBottomProductTotalModifiers;
        private DevExpress.XtraEditors.PanelControl panelBottomProduct;
        private DevExpress.XtraTreeList.TreeList treeListBottomProductModifiers;
        private DevExpress.XtraTreeList.Columns.TreeListColumn colProductForBottom;
        private DevExpress.XtraTreeList.Columns.TreeListColumn colCountForBottom;
        private DevExpress.XtraTreeList.Columns.TreeListColumn colPriceForBottom;
        private DevExpress.XtraTreeList.Columns.TreeListColumn colMinForBottom;
        private DevExpress.XtraTreeList.Columns.TreeListColumn colMaxForBottom;
        private DevExpress.XtraTreeList.Columns.TreeListColumn colSumForBottom;
        private DevExpress.XtraEditors.Repository.RepositoryItemSpinEdit spinEditCountForBottom;
        private System.Windows.Forms.BindingSource availableProductsForPieceBindingSource;
        private System.Windows.Forms.BindingSource bottomProductSpecificModifiersBindingSource;
        private System.Windows.Forms.BindingSource topProductSpecificModifiersBindingSource;
        private DevExpress.XtraEditors.LabelControl labelControl3;
        private DevExpress.XtraEditors.LabelControl labelControl4;
        private DevExpress.XtraEditors.PanelControl panelCommonModifiers;
        private DevExpress.XtraEditors.LabelControl labelControl5;
        private DevExpress.XtraEditors.LabelControl labelResultSum;
        private DevExpress.XtraEditors.DXErrorProvider.DXErrorProvider errorProvider;
    }
}
