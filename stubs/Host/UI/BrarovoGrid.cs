// Stand-in for the back-office host's list grid (Brarovo.UI.Common.Controls.BrarovoGrid): a DevExpress grid with
// a context menu of list actions (add / edit / delete) that it raises as ContextAction, a row double-click event,
// its extra column type, and BrdControl, the base of a list tab (a grid of records over an IBrdController).
using System;
using System.Collections;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;
using Brarovo.Framework.Common;
using Brarovo.UI.BrdCustomers;
using Brarovo.UI.Common.Helpers;

namespace Brarovo.UI.Common.Controls.BrarovoGrid
{
    /// <summary>
    /// What a grid's menu item asks for. <see cref="Focus"/> (open the focused row) is the same action as
    /// <see cref="Edit"/>, and <see cref="ForceClose"/> the same as <see cref="Delete"/>: a list that relabels its
    /// menu items (view instead of edit, force-close instead of delete) still gets the action its handler expects.
    /// </summary>
    public enum ActionType
    {
        Add,
        Edit,
        Delete,
        ForceClose,
    }

    public class ContextMenuActionArgs : EventArgs
    {
        public ContextMenuActionArgs(ActionType action)
        {
            Action = action;
        }

        public ActionType Action { get; }
    }

    public delegate void ContextActionDelegate(object sender, ContextMenuActionArgs actionArgs);

    public delegate void RowDoubleClicked(object sender, int rowIndex);

    /// <summary>A grid menu item that stands for a list action.</summary>
    public class BrarovoGridToolStripMenuItem : ToolStripMenuItem
    {
        public BrarovoGridToolStripMenuItem(string text, ActionType action) : base(text)
        {
            Action = action;
        }

        public ActionType Action { get; }
    }

    /// <summary>Makes the grid's add, edit and delete menu items; a list overrides one to relabel it.</summary>
    public class DefaultMenuItemsFactory
    {
        public virtual ToolStripMenuItem CreateAddItem() => new BrarovoGridToolStripMenuItem("Add", ActionType.Add);

        public virtual ToolStripMenuItem CreateEditItem() => new BrarovoGridToolStripMenuItem("Edit", ActionType.Edit);

        public virtual ToolStripMenuItem CreateDeleteItem() => new BrarovoGridToolStripMenuItem("Delete", ActionType.Delete);
    }

    /// <summary>
    /// The host's grid: with <see cref="ShowContextMenu"/> a right click opens a menu of the shown items (made by
    /// <see cref="MenuItemsFactory"/>) and a chosen item is raised as <see cref="ContextAction"/>; a double click on
    /// a row raises <see cref="RowDoubleClicked"/> with its row handle. Layout saving and the field chooser are inert.
    /// </summary>
    public class BrarovoGrid : GridControl
    {
        private DefaultMenuItemsFactory menuItemsFactory = new DefaultMenuItemsFactory();

        public event ContextActionDelegate ContextAction;

        public event RowDoubleClicked RowDoubleClicked;

        public DefaultMenuItemsFactory MenuItemsFactory
        {
            get { return menuItemsFactory; }
            set { menuItemsFactory = value ?? new DefaultMenuItemsFactory(); }
        }

        public bool ShowContextMenu { get; set; } = true;

        public bool ShowAddMenuItem { get; set; } = true;

        public bool ShowEditMenuItem { get; set; } = true;

        public bool ShowDeleteMenuItem { get; set; } = true;

        /// <summary>Adds "Copy" (the focused cell's text) to the menu.</summary>
        public bool ShowClipboardMenu { get; set; }

        public bool ColumnsRemovingAvailable { get; set; }

        public bool RestoreLayout { get; set; }

        public bool SaveLayout { get; set; } = true;

        public bool UseMultyColumnSortHelper { get; set; }

        public bool UseFieldChooser { get; set; }

        /// <summary>Applies the user's grid settings (none are kept here).</summary>
        public void UpdateSettings()
        {
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            if (e.Button == MouseButtons.Right && ShowContextMenu)
                ShowMenu(e.Location);
        }

        protected override void OnMouseDoubleClick(MouseEventArgs e)
        {
            base.OnMouseDoubleClick(e);
            var hit = (MainView as GridView)?.CalcHitInfo(e.Location);
            if (hit != null && hit.InRow)
                RowDoubleClicked?.Invoke(this, hit.RowHandle);
        }

        /// <summary>Raises <see cref="ContextAction"/> as the menu item of that action would.</summary>
        private void RaiseContextAction(ActionType action) => ContextAction?.Invoke(this, new ContextMenuActionArgs(action));

        private void ShowMenu(System.Drawing.Point location)
        {
            var view = MainView as GridView;
            var hit = view?.CalcHitInfo(location);
            if (hit != null && hit.InRow)
                view.FocusedRowHandle = hit.RowHandle;
            var menu = new ContextMenuStrip();
            if (ShowAddMenuItem)
                menu.Items.Add(MenuItemsFactory.CreateAddItem());
            if (ShowEditMenuItem && view?.GetFocusedRow() != null)
                menu.Items.Add(MenuItemsFactory.CreateEditItem());
            if (ShowDeleteMenuItem && view?.GetFocusedRow() != null)
                menu.Items.Add(MenuItemsFactory.CreateDeleteItem());
            foreach (var item in menu.Items.OfType<ToolStripMenuItem>().ToList())
            {
                var action = (item as BrarovoGridToolStripMenuItem)?.Action;
                if (action.HasValue)
                    item.Click += (s, e) => RaiseContextAction(action.Value);
            }
            if (ShowClipboardMenu && hit != null && hit.InRow && hit.Column != null)
            {
                var row = view.GetRow(hit.RowHandle);
                var text = Convert.ToString(row == null ? null : TypeDescriptor.GetProperties(row).Find(hit.Column.FieldName, false)?.GetValue(row));
                menu.Items.Add("Copy", null, (s, e) => { if (!string.IsNullOrEmpty(text)) Clipboard.SetText(text); });
            }
            if (menu.Items.Count == 0)
            {
                menu.Dispose();
                return;
            }
            menu.Closed += (s, e) => BeginInvoke(new Action(menu.Dispose));
            menu.Show(this, location);
        }
    }

    /// <summary>A grid column the user can add from the field chooser (<see cref="AddToFieldChooser"/>).</summary>
    public class BrarovoGridColumn : GridColumn
    {
        public bool AddToFieldChooser { get; set; } = true;

        /// <summary>The data the column is bound to beyond its field, if any.</summary>
        public Guid? BoundedDataId { get; set; }
    }

    /// <summary>
    /// The base of a host list tab: a grid (<see cref="BrarovoGrid"/>) of records (<see cref="Records"/>, the deleted ones
    /// hidden) that its controller fills (<see cref="LoadData"/>), with a button panel (<see cref="brdPanel"/>: add, delete, refresh,
    /// actions). Delete asks <see cref="ConfirmElementDeletionMessage"/> and hands the focused record to the
    /// controller when <see cref="AllowDeleteOrRestoreRecord"/> lets it.
    /// </summary>
    public abstract class BrdControl : UserControl
    {
        protected readonly BrdPanel brdPanel;
        private readonly IBrdController controller;

        protected BrdControl(IBrdController controller)
        {
            this.controller = controller;
            brdPanel = new BrdPanel { Dock = DockStyle.Top };
            brdPanel.RefreshClicked += (s, e) => LoadData();
            brdPanel.DeleteClicked += (s, e) => DeleteFocusedRecord();
            Controls.Add(brdPanel);
        }

        protected abstract BrarovoGrid BrarovoGrid { get; }

        protected abstract IList Records { get; }

        protected virtual bool AllowDeleteOrRestoreRecord(BrdListRecord record) => true;

        protected virtual string ConfirmElementDeletionMessage() => "Delete the record?";

        /// <summary>Prepares the grid after the designer built it: deleted records are hidden, the grid's delete action deletes.</summary>
        public void InitializeControl()
        {
            brdPanel.SendToBack();
            BrarovoGrid.ContextAction += (s, e) =>
            {
                if (e.Action == ActionType.Delete)
                    DeleteFocusedRecord();
            };
            if (BrarovoGrid.MainView is ColumnView view)
            {
                view.CustomRowFilter += (s, e) =>
                {
                    if (e.ListSourceRow < Records.Count && (Records[e.ListSourceRow] as BrdListRecord)?.IsDeleted == true)
                    {
                        e.Visible = false;
                        e.Handled = true;
                    }
                };
            }
        }

        /// <summary>Has the controller refill <see cref="Records"/>.</summary>
        public void LoadData()
        {
            var view = BrarovoGrid?.MainView as ColumnView;
            view?.BeginDataUpdate();
            try
            {
                controller.LoadRecords(Records);
            }
            finally
            {
                view?.EndDataUpdate();
            }
        }

        private void DeleteFocusedRecord()
        {
            var record = (BrarovoGrid?.MainView as ColumnView)?.GetFocusedRow() as BrdListRecord;
            if (record == null || !AllowDeleteOrRestoreRecord(record))
                return;
            if (GuiUtil.ShowYesNoMessageBox(this, ConfirmElementDeletionMessage()) != DialogResult.Yes)
                return;
            if (controller.DeleteOrRestore(record))
                LoadData();
        }
    }

    /// <summary>The button panel of a list tab.</summary>
    public class BrdPanel : FlowLayoutPanel
    {
        private readonly Button deleteButton = new Button { Text = "Delete", AutoSize = true };
        private readonly Button actionsButton = new Button { Text = "Actions", AutoSize = true };

        public BrdPanel()
        {
            AutoSize = true;
            var refreshButton = new Button { Text = "Refresh", AutoSize = true };
            refreshButton.Click += (s, e) => RefreshClicked?.Invoke(this, EventArgs.Empty);
            deleteButton.Click += (s, e) => DeleteClicked?.Invoke(this, EventArgs.Empty);
            Controls.AddRange(new Control[] { refreshButton, deleteButton, actionsButton });
        }

        internal event EventHandler RefreshClicked;

        internal event EventHandler DeleteClicked;

        public void HideDeleteButton() => deleteButton.Visible = false;

        public void HideDropDownActions() => actionsButton.Visible = false;
    }
}
