/*
 * Shows stop-list records as a read-only grid with terminal, product and number columns, built on
 * BrdControl, which gets the grid and the record list through the overridden properties. The
 * constructor binds the grid to the model's ListRecords and hides the delete and drop-down
 * actions, and AllowDeleteOrRestoreRecord refuses every record. A custom row filter hides records
 * of inactive delivery terminals.
 */
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.Data;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraGrid.Columns;
using DevExpress.Utils;
using DevExpress.XtraGrid.Views.Base;
using Brarovo.UI.BrdCustomers;
using Brarovo.UI.Common.Controls.BrarovoGrid;

namespace Brarovo.Plugin.Delivery.DeliveryStopList
{
    internal class DeliveryStopListGridControl : BrdControl
    {
        private readonly DeliveryStopListModel model;
        private readonly DeliveryStopListController controller;

        private IContainer components;
        private BrarovoGrid brarovoGridDeliveryStopList;
        private GridView gridViewDeliveryStopList;
        private BindingSource bindingSource;
        private GridColumn colTerminalName;
        private GridColumn colProduct;
        private GridColumn colNumber;

        public DeliveryStopListGridControl(DeliveryStopListController controller, DeliveryStopListModel model) : base(controller)
        {
            InitializeComponent();

            brdPanel.HideDeleteButton();
            brdPanel.HideDropDownActions();

            this.controller = controller;
            this.model = model;

            // Replaces the design-time type set in InitializeComponent with the live list, so grid
            // source rows follow ListRecords order.
            bindingSource.DataSource = this.model.ListRecords;
        }

        protected override BrarovoGrid BrarovoGrid => brarovoGridDeliveryStopList;

        protected override IList Records => model.ListRecords;

        protected override bool AllowDeleteOrRestoreRecord(BrdListRecord record) => false;

        protected override string ConfirmElementDeletionMessage() => Properties.Resources.ConfirmStopListDeletionMessage;

        private void gridViewDeliveryStopList_CustomRowFilter(object sender, RowFilterEventArgs e)
        {
            // ListSourceRow is an index into the bound list, which is ListRecords itself. Rows not
            // hidden here leave Handled false, so the grid's usual filtering, including the auto
            // filter row, decides them.
            if (model.ListRecords[e.ListSourceRow].BelongsToUnactiveDeliveryTerminal)
            {
                e.Visible = false;
                e.Handled = true;
            }
        }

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
            components = new Container();
            ComponentResourceManager resources = new ComponentResourceManager(typeof(DeliveryStopListGridControl));
            DefaultMenuItemsFactory defaultMenuItemsFactory1 = new DefaultMenuItemsFactory();
            brarovoGridDeliveryStopList = new BrarovoGrid();
            bindingSource = new BindingSource(components);
            gridViewDeliveryStopList = new GridView();
            colTerminalName = new GridColumn();
            colProduct = new GridColumn();
            colNumber = new GridColumn();
            ((ISupportInitialize)brarovoGridDeliveryStopList).BeginInit();
            ((ISupportInitialize)bindingSource).BeginInit();
            ((ISupportInitialize)gridViewDeliveryStopList).BeginInit();
            SuspendLayout();
            // 
            // brarovoGridDeliveryStopList
            // 
            brarovoGridDeliveryStopList.ColumnsRemovingAvailable = true;
            brarovoGridDeliveryStopList.DataSource = bindingSource;
            resources.ApplyResources(brarovoGridDeliveryStopList, "brarovoGridDeliveryStopList");
            brarovoGridDeliveryStopList.MainView = gridViewDeliveryStopList;
            brarovoGridDeliveryStopList.MenuItemsFactory = defaultMenuItemsFactory1;
            brarovoGridDeliveryStopList.Name = "brarovoGridDeliveryStopList";
            brarovoGridDeliveryStopList.RestoreLayout = true;
            brarovoGridDeliveryStopList.ShowAddMenuItem = false;
            brarovoGridDeliveryStopList.ShowClipboardMenu = false;
            brarovoGridDeliveryStopList.ShowContextMenu = false;
            brarovoGridDeliveryStopList.ShowDeleteMenuItem = false;
            brarovoGridDeliveryStopList.ShowEditMenuItem = false;
            brarovoGridDeliveryStopList.UseMultyColumnSortHelper = false;
            brarovoGridDeliveryStopList.ViewCollection.AddRange(new BaseView[] { gridViewDeliveryStopList });
            // 
            // bindingSource
            // 
            bindingSource.DataSource = typeof(DeliveryStopListModel);
            // 
            // gridViewDeliveryStopList
            // 
            gridViewDeliveryStopList.Appearance.FocusedCell.BackColor = (Color)resources.GetObject("gridViewDeliveryStopList.Appearance.FocusedCell.BackColor");
            gridViewDeliveryStopList.Appearance.FocusedCell.ForeColor = (Color)resources.GetObject("gridViewDeliveryStopList.Appearance.FocusedCell.ForeColor");
            gridViewDeliveryStopList.Appearance.FocusedCell.Options.UseBackColor = true;
            gridViewDeliveryStopList.Appearance.FocusedCell.Options.UseForeColor = true;
            gridViewDeliveryStopList.Appearance.FocusedRow.BackColor = (Color)resources.GetObject("gridViewDeliveryStopList.Appearance.FocusedRow.BackColor");
            gridViewDeliveryStopList.Appearance.FocusedRow.ForeColor = (Color)resources.GetObject("gridViewDeliveryStopList.Appearance.FocusedRow.ForeColor");
            gridViewDeliveryStopList.Appearance.FocusedRow.Options.UseBackColor = true;
            gridViewDeliveryStopList.Appearance.FocusedRow.Options.UseForeColor = true;
            gridViewDeliveryStopList.Appearance.HideSelectionRow.BackColor = (Color)resources.GetObject("gridViewDeliveryStopList.Appearance.HideSelectionRow.BackColor");
            gridViewDeliveryStopList.Appearance.HideSelectionRow.ForeColor = (Color)resources.GetObject("gridViewDeliveryStopList.Appearance.HideSelectionRow.ForeColor");
            gridViewDeliveryStopList.Appearance.HideSelectionRow.Options.UseBackColor = true;
            gridViewDeliveryStopList.Appearance.HideSelectionRow.Options.UseForeColor = true;
            gridViewDeliveryStopList.Appearance.HorzLine.BackColor = (Color)resources.GetObject("gridViewDeliveryStopList.Appearance.HorzLine.BackColor");
            gridViewDeliveryStopList.Appearance.HorzLine.ForeColor = (Color)resources.GetObject("gridViewDeliveryStopList.Appearance.HorzLine.ForeColor");
            gridViewDeliveryStopList.Appearance.HorzLine.Options.UseBackColor = true;
            gridViewDeliveryStopList.Appearance.HorzLine.Options.UseForeColor = true;
            gridViewDeliveryStopList.Appearance.OddRow.BackColor = (Color)resources.GetObject("gridViewDeliveryStopList.Appearance.OddRow.BackColor");
            gridViewDeliveryStopList.Appearance.OddRow.Options.UseBackColor = true;
            gridViewDeliveryStopList.Appearance.SelectedRow.BackColor = (Color)resources.GetObject("gridViewDeliveryStopList.Appearance.SelectedRow.BackColor");
            gridViewDeliveryStopList.Appearance.SelectedRow.ForeColor = (Color)resources.GetObject("gridViewDeliveryStopList.Appearance.SelectedRow.ForeColor");
            gridViewDeliveryStopList.Appearance.SelectedRow.Options.UseBackColor = true;
            gridViewDeliveryStopList.Appearance.SelectedRow.Options.UseForeColor = true;
            gridViewDeliveryStopList.Columns.AddRange(new GridColumn[] { colTerminalName, colProduct, colNumber });
            gridViewDeliveryStopList.GridControl = brarovoGridDeliveryStopList;
            gridViewDeliveryStopList.GroupSummary.AddRange(new GridSummaryItem[]
            {
                new GridGroupSummaryItem(
                    (SummaryItemType)resources.GetObject("gridViewDeliveryStopList.GroupSummary"),
                    resources.GetString("gridViewDeliveryStopList.GroupSummary1"),
                    (GridColumn)resources.GetObject("gridViewDeliveryStopList.GroupSummary2"),
                    resources.GetString("gridViewDeliveryStopList.GroupSummary3"))
            });
            gridViewDeliveryStopList.Name = "gridViewDeliveryStopList";
            gridViewDeliveryStopList.OptionsBehavior.Editable = false;
            gridViewDeliveryStopList.OptionsBehavior.KeepFocusedRowOnUpdate = false;
            gridViewDeliveryStopList.OptionsMenu.EnableColumnMenu = false;
            gridViewDeliveryStopList.OptionsMenu.EnableFooterMenu = false;
            gridViewDeliveryStopList.OptionsMenu.EnableGroupPanelMenu = false;
            gridViewDeliveryStopList.OptionsView.EnableAppearanceOddRow = true;
            gridViewDeliveryStopList.OptionsView.ShowAutoFilterRow = true;
            gridViewDeliveryStopList.OptionsView.ShowFilterPanelMode = ShowFilterPanelMode.Never;
            gridViewDeliveryStopList.CustomRowFilter += new RowFilterEventHandler(gridViewDeliveryStopList_CustomRowFilter);
            // 
            // colTerminalName
            // 
            resources.ApplyResources(colTerminalName, "colTerminalName");
            colTerminalName.FieldName = "Terminal";
            colTerminalName.Name = "colTerminalName";
            colTerminalName.OptionsColumn.AllowEdit = false;
            colTerminalName.OptionsColumn.ReadOnly = true;
            // 
            // colProduct
            // 
            resources.ApplyResources(colProduct, "colProduct");
            colProduct.FieldName = "Product";
            colProduct.Name = "colProduct";
            colProduct.OptionsColumn.AllowEdit = false;
            colProduct.OptionsColumn.ReadOnly = true;
            // 
            // colNumber
            // 
            colNumber.AppearanceCell.Options.UseTextOptions = true;
            colNumber.AppearanceCell.TextOptions.HAlignment = HorzAlignment.Far;
            resources.ApplyResources(colNumber, "colNumber");
            colNumber.FieldName = "Number";
            colNumber.Name = "colNumber";
            colNumber.OptionsColumn.AllowEdit = false;
            colNumber.OptionsColumn.ReadOnly = true;
            // 
            // DeliveryStopListGridControl
            // 
            resources.ApplyResources(this, "$this");
            AutoScaleMode = AutoScaleMode.Font;
            Controls.Add(brarovoGridDeliveryStopList);
            Name = "DeliveryStopListGridControl";
            ((ISupportInitialize)brarovoGridDeliveryStopList).EndInit();
            ((ISupportInitialize)bindingSource).EndInit();
            ((ISupportInitialize)gridViewDeliveryStopList).EndInit();
            ResumeLayout(false);
        }
    }
}
