namespace Brarovo.Plugin.Delivery.Delivery.DeliveryEditor.PaymentItems.BraratroCard5
{
    partial class ComboGroupControl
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

        #region Component Designer generated code

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ComboGroupControl));
            this.groupNameLabel = new System.Windows.Forms.Label();
            this.bindingSource1 = new System.Windows.Forms.BindingSource();
            this.treeListItems = new DevExpress.XtraTreeList.TreeList();
            this.colItemProduct = new DevExpress.XtraTreeList.Columns.TreeListColumn();
            this.itemProductCompletion = new Brarovo.UI.Common.RepositoryItemBrarovoCompletion();
            this.colItemAmount = new DevExpress.XtraTreeList.Columns.TreeListColumn();
            this.colItemPrice = new DevExpress.XtraTreeList.Columns.TreeListColumn();
            this.colItemSum = new DevExpress.XtraTreeList.Columns.TreeListColumn();
            this.itemSpinEdit = new DevExpress.XtraEditors.Repository.RepositoryItemSpinEdit();
            this.memoExEditComment = new DevExpress.XtraEditors.Repository.RepositoryItemMemoExEdit();
            this.itemTextEdit = new DevExpress.XtraEditors.Repository.RepositoryItemTextEdit();
            this.layoutControl1 = new DevExpress.XtraLayout.LayoutControl();
            this.layoutControlGroup1 = new DevExpress.XtraLayout.LayoutControlGroup();
            this.layoutControlItem1 = new DevExpress.XtraLayout.LayoutControlItem();
            this.layoutControlItem2 = new DevExpress.XtraLayout.LayoutControlItem();
            ((System.ComponentModel.ISupportInitialize)(this.bindingSource1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.treeListItems)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.itemProductCompletion)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.itemSpinEdit)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.memoExEditComment)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.itemTextEdit)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControl1)).BeginInit();
            this.layoutControl1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlGroup1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem2)).BeginInit();
            this.SuspendLayout();
            // 
            // groupNameLabel
            // 
            resources.ApplyResources(this.groupNameLabel, "groupNameLabel");
            this.groupNameLabel.Name = "groupNameLabel";
            // 
            // treeListItems
            // 
            this.treeListItems.Appearance.FocusedCell.Options.UseBackColor = true;
            this.treeListItems.Appearance.FocusedRow.BackColor = ((System.Drawing.Color)(resources.GetObject("treeListItems.Appearance.FocusedRow.BackColor")));
            this.treeListItems.Appearance.FocusedRow.Options.UseBackColor = true;
            this.treeListItems.Appearance.HideSelectionRow.BackColor = ((System.Drawing.Color)(resources.GetObject("treeListItems.Appearance.HideSelectionRow.BackColor")));
            this.treeListItems.Appearance.HideSelectionRow.Options.UseBackColor = true;
            this.treeListItems.Appearance.SelectedRow.BackColor = ((System.Drawing.Color)(resources.GetObject("treeListItems.Appearance.SelectedRow.BackColor")));
            this.treeListItems.Appearance.SelectedRow.Options.UseBackColor = true;
            this.treeListItems.Columns.AddRange(new DevExpress.XtraTreeList.Columns.TreeListColumn[] {
            this.colItemProduct,
            this.colItemAmount,
            this.colItemPrice,
            this.colItemSum});
            this.treeListItems.KeyFieldName = "Id";
            resources.ApplyResources(this.treeListItems, "treeListItems");
            this.treeListItems.Name = "treeListItems";
            this.treeListItems.OptionsBehavior.AutoMoveRowFocus = true;
            this.treeListItems.OptionsBehavior.UseTabKey = true;
            this.treeListItems.OptionsMenu.EnableColumnMenu = false;
            this.treeListItems.OptionsMenu.EnableFooterMenu = false;
            this.treeListItems.ParentFieldName = "ParentId";
            this.treeListItems.RepositoryItems.AddRange(new DevExpress.XtraEditors.Repository.RepositoryItem[] {
            this.itemProductCompletion,
            this.itemSpinEdit,
            this.memoExEditComment,
            this.itemTextEdit});
            this.treeListItems.CustomDrawNodeCell += new DevExpress.XtraTreeList.CustomDrawNodeCellEventHandler(this.treeListItems_CustomDrawNodeCell);
            // 
            // colItemProduct
            // 
            resources.ApplyResources(this.colItemProduct, "colItemProduct");
            this.colItemProduct.ColumnEdit = this.itemProductCompletion;
            this.colItemProduct.FieldName = "Product";
            this.colItemProduct.Name = "colItemProduct";
            this.colItemProduct.OptionsColumn.AllowMove = false;
            this.colItemProduct.OptionsColumn.AllowSort = false;
            // 
            // itemProductCompletion
            // 
            this.itemProductCompletion.AddIfNotExists = false;
            this.itemProductCompletion.AllowNullInput = DevExpress.Utils.DefaultBoolean.True;
            resources.ApplyResources(this.itemProductCompletion, "itemProductCompletion");
            this.itemProductCompletion.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(((DevExpress.XtraEditors.Controls.ButtonPredefines)(resources.GetObject("itemProductCompletion.Buttons"))))});
            this.itemProductCompletion.Columns.AddRange(new DevExpress.XtraEditors.Controls.LookUpColumnInfo[] {
            new DevExpress.XtraEditors.Controls.LookUpColumnInfo(resources.GetString("itemProductCompletion.Columns"), ((int)(resources.GetObject("itemProductCompletion.Columns1"))), resources.GetString("itemProductCompletion.Columns2")),
            new DevExpress.XtraEditors.Controls.LookUpColumnInfo(resources.GetString("itemProductCompletion.Columns3"), ((int)(resources.GetObject("itemProductCompletion.Columns4"))), resources.GetString("itemProductCompletion.Columns5"))});
            this.itemProductCompletion.CurrentObject = null;
            this.itemProductCompletion.DataModel = null;
            this.itemProductCompletion.DropDownRows = 13;
            this.itemProductCompletion.ExactNameDeletedITemsShow = true;
            this.itemProductCompletion.FirstColumnWidth = 15;
            this.itemProductCompletion.HotTrackItems = false;
            this.itemProductCompletion.ImmediatePopup = true;
            this.itemProductCompletion.Name = "itemProductCompletion";
            this.itemProductCompletion.PixelsPerColumn = 170;
            this.itemProductCompletion.PopupFormMinSize = new System.Drawing.Size(250, 10);
            this.itemProductCompletion.ShowAddButton = false;
            this.itemProductCompletion.ShowEditButton = false;
            this.itemProductCompletion.ShowFooter = false;
            this.itemProductCompletion.ShowHeader = false;
            this.itemProductCompletion.ShowPopupShadow = false;
            this.itemProductCompletion.SortData = true;
            this.itemProductCompletion.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.Standard;
            this.itemProductCompletion.UseDropDownRowsAsMaxCount = true;
            this.itemProductCompletion.ValidateOnEnterKey = true;
            // 
            // colItemAmount
            // 
            resources.ApplyResources(this.colItemAmount, "colItemAmount");
            this.colItemAmount.FieldName = "Amount";
            this.colItemAmount.Format.FormatString = "n3";
            this.colItemAmount.Format.FormatType = DevExpress.Utils.FormatType.Numeric;
            this.colItemAmount.Name = "colItemAmount";
            this.colItemAmount.OptionsColumn.AllowEdit = false;
            this.colItemAmount.OptionsColumn.AllowMove = false;
            this.colItemAmount.OptionsColumn.AllowSort = false;
            // 
            // colItemPrice
            // 
            resources.ApplyResources(this.colItemPrice, "colItemPrice");
            this.colItemPrice.FieldName = "Price";
            this.colItemPrice.Format.FormatString = "n2";
            this.colItemPrice.Format.FormatType = DevExpress.Utils.FormatType.Numeric;
            this.colItemPrice.Name = "colItemPrice";
            this.colItemPrice.OptionsColumn.AllowEdit = false;
            this.colItemPrice.OptionsColumn.AllowFocus = false;
            this.colItemPrice.OptionsColumn.AllowMove = false;
            this.colItemPrice.OptionsColumn.AllowSort = false;
            this.colItemPrice.OptionsColumn.ReadOnly = true;
            // 
            // colItemSum
            // 
            resources.ApplyResources(this.colItemSum, "colItemSum");
            this.colItemSum.FieldName = "PriceForView";
            this.colItemSum.Format.FormatString = "n2";
            this.colItemSum.Format.FormatType = DevExpress.Utils.FormatType.Numeric;
            this.colItemSum.Name = "colItemSum";
            this.colItemSum.OptionsColumn.AllowEdit = false;
            this.colItemSum.OptionsColumn.AllowFocus = false;
            this.colItemSum.OptionsColumn.AllowMove = false;
            this.colItemSum.OptionsColumn.ReadOnly = true;
            // 
            // itemSpinEdit
            // 
            resources.ApplyResources(this.itemSpinEdit, "itemSpinEdit");
            this.itemSpinEdit.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton()});
            this.itemSpinEdit.DisplayFormat.FormatString = "n3";
            this.itemSpinEdit.DisplayFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            this.itemSpinEdit.EditFormat.FormatString = "n3";
            this.itemSpinEdit.EditFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            this.itemSpinEdit.EditValueChangedFiringMode = DevExpress.XtraEditors.Controls.EditValueChangedFiringMode.Default;
            this.itemSpinEdit.Mask.EditMask = resources.GetString("itemSpinEdit.Mask.EditMask");
            this.itemSpinEdit.Mask.UseMaskAsDisplayFormat = ((bool)(resources.GetObject("itemSpinEdit.Mask.UseMaskAsDisplayFormat")));
            this.itemSpinEdit.MaxValue = new decimal(new int[] {
            999999,
            0,
            0,
            196608});
            this.itemSpinEdit.Name = "itemSpinEdit";
            // 
            // memoExEditComment
            // 
            this.memoExEditComment.AcceptsReturn = false;
            this.memoExEditComment.AcceptsTab = false;
            resources.ApplyResources(this.memoExEditComment, "memoExEditComment");
            this.memoExEditComment.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(((DevExpress.XtraEditors.Controls.ButtonPredefines)(resources.GetObject("memoExEditComment.Buttons"))))});
            this.memoExEditComment.CloseUpKey = new DevExpress.Utils.KeyShortcut(System.Windows.Forms.Keys.Enter);
            this.memoExEditComment.Name = "memoExEditComment";
            this.memoExEditComment.ShowIcon = false;
            // 
            // itemTextEdit
            // 
            resources.ApplyResources(this.itemTextEdit, "itemTextEdit");
            this.itemTextEdit.Name = "itemTextEdit";
            // 
            // layoutControl1
            // 
            this.layoutControl1.Controls.Add(this.groupNameLabel);
            this.layoutControl1.Controls.Add(this.treeListItems);
            resources.ApplyResources(this.layoutControl1, "layoutControl1");
            this.layoutControl1.Name = "layoutControl1";
            this.layoutControl1.OptionsCustomizationForm.DesignTimeCustomizationFormPositionAndSize = new System.Drawing.Rectangle(583, 1, 250, 350);
            this.layoutControl1.Root = this.layoutControlGroup1;
            // 
            // layoutControlGroup1
            // 
            resources.ApplyResources(this.layoutControlGroup1, "layoutControlGroup1");
            this.layoutControlGroup1.EnableIndentsWithoutBorders = DevExpress.Utils.DefaultBoolean.True;
            this.layoutControlGroup1.GroupBordersVisible = false;
            this.layoutControlGroup1.Items.AddRange(new DevExpress.XtraLayout.BaseLayoutItem[] {
            this.layoutControlItem1,
            this.layoutControlItem2});
            this.layoutControlGroup1.Location = new System.Drawing.Point(0, 0);
            this.layoutControlGroup1.Name = "layoutControlGroup1";
            this.layoutControlGroup1.Padding = new DevExpress.XtraLayout.Utils.Padding(2, 10, 2, 2);
            this.layoutControlGroup1.Size = new System.Drawing.Size(521, 184);
            this.layoutControlGroup1.TextVisible = false;
            // 
            // layoutControlItem1
            // 
            this.layoutControlItem1.Control = this.treeListItems;
            resources.ApplyResources(this.layoutControlItem1, "layoutControlItem1");
            this.layoutControlItem1.Location = new System.Drawing.Point(88, 0);
            this.layoutControlItem1.Name = "layoutControlItem1";
            this.layoutControlItem1.Size = new System.Drawing.Size(421, 180);
            this.layoutControlItem1.TextSize = new System.Drawing.Size(0, 0);
            this.layoutControlItem1.TextToControlDistance = 0;
            this.layoutControlItem1.TextVisible = false;
            // 
            // layoutControlItem2
            // 
            this.layoutControlItem2.Control = this.groupNameLabel;
            resources.ApplyResources(this.layoutControlItem2, "layoutControlItem2");
            this.layoutControlItem2.Location = new System.Drawing.Point(0, 0);
            this.layoutControlItem2.Name = "layoutControlItem2";
            this.layoutControlItem2.Size = new System.Drawing.Size(88, 180);
            this.layoutControlItem2.TextSize = new System.Drawing.Size(0, 0);
            this.layoutControlItem2.TextToControlDistance = 0;
            this.layoutControlItem2.TextVisible = false;
            // 
            // ComboGroupControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.layoutControl1);
            this.Name = "ComboGroupControl";
            ((System.ComponentModel.ISupportInitialize)(this.bindingSource1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.treeListItems)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.itemProductCompletion)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.itemSpinEdit)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.memoExEditComment)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.itemTextEdit)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControl1)).EndInit();
            this.layoutControl1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlGroup1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem2)).EndInit();
            this.ResumeLayout(false);
        }

        #endregion

        private System.Windows.Forms.Label groupNameLabel;
        private System.Windows.Forms.BindingSource bindingSource1;
        private DevExpress.XtraTreeList.TreeList treeListItems;
        private DevExpress.XtraTreeList.Columns.TreeListColumn colItemProduct;
        private Brarovo.UI.Common.RepositoryItemBrarovoCompletion itemProductCompletion;
        private DevExpress.XtraTreeList.Columns.TreeListColumn colItemAmount;
        private DevExpress.XtraTreeList.Columns.TreeListColumn colItemPrice;
        private DevExpress.XtraTreeList.Columns.TreeListColumn colItemSum;
        private DevExpress.XtraEditors.Repository.RepositoryItemSpinEdit itemSpinEdit;
        private DevExpress.XtraEditors.Repository.RepositoryItemMemoExEdit memoExEditComment;
        private DevExpress.XtraEditors.Repository.RepositoryItemTextEdit itemTextEdit;
        private DevExpress.XtraLayout.LayoutControl layoutControl1;
        private DevExpress.XtraLayout.LayoutControlGroup layoutControlGroup1;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem1;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem2;
    }
}
