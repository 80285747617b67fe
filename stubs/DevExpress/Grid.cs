// Stand-in for DevExpress WinForms: the data grid, its views and columns (DevExpress.XtraGrid and its Columns, Views.Base, Views.Grid, Views.Grid.ViewInfo namespaces).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using DevExpress.Data;
using DevExpress.Utils;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraGrid.Views.Grid.ViewInfo;

namespace DevExpress.XtraGrid
{
    /// <summary>
    /// Hosts a DataGridView in virtual mode inside GridControl, and lets the ColumnView set as
    /// MainView drive it. When a view attaches, it hooks the grid's events and hands over delegates
    /// for cell values, storing values and choosing editors. The view then keeps a list of row
    /// handles, one per shown row, each holding an index into the data source after find-filter,
    /// CustomRowFilter and sort. RefreshData rebuilds that list and the grid's row count whenever
    /// the list, the sort or the filter changes. It also keeps the focused row on the same record
    /// and mirrors it into a BindingSource's Position. FieldAccess reads and writes row fields
    /// through property descriptors for all of this. BeginInit/EndInit and
    /// BeginDataUpdate/EndDataUpdate defer the rebuild until the outermost End call.
    /// </summary>
    public enum ColumnSortMode { Default, Value, DisplayText, Custom }

    /// <summary>A summary (sum, count…) of a column's values; the stand-in keeps its settings.</summary>
    public class GridSummaryItem
    {
        /// <summary>
        /// No summary is computed or shown from these settings in this stub, while DevExpress
        /// computes the totals and draws them in the footers.
        /// </summary>
        public GridSummaryItem(SummaryItemType summaryType, string fieldName, string displayFormat)
        {
            SummaryType = summaryType;
            FieldName = fieldName;
            DisplayFormat = displayFormat;
        }

        public SummaryItemType SummaryType { get; set; }
        public string FieldName { get; set; }
        public string DisplayFormat { get; set; }

        /// <summary>
        /// The format argument is ignored here, whereas DevExpress also stores it as the item's
        /// format provider.
        /// </summary>
        public void SetSummary(SummaryItemType summaryType, string displayFormat, IFormatProvider format)
        {
            SummaryType = summaryType;
            DisplayFormat = displayFormat;
        }
    }

    public class GridColumnSummaryItem : GridSummaryItem
    {
        public GridColumnSummaryItem(SummaryItemType summaryType, string fieldName, string displayFormat)
            : base(summaryType, fieldName, displayFormat)
        {
        }
    }

    public class GridGroupSummaryItem : GridSummaryItem
    {
        public GridGroupSummaryItem(SummaryItemType summaryType, string fieldName, GridColumn showInGroupColumnFooter, string displayFormat)
            : base(summaryType, fieldName, displayFormat)
        {
            ShowInGroupColumnFooter = showInGroupColumnFooter;
        }

        internal GridColumn ShowInGroupColumnFooter { get; }
    }

    public class GridGroupSummaryItemCollection : Collection<GridSummaryItem>
    {
        public void AddRange(GridSummaryItem[] items)
        {
            foreach (var item in items)
                Add(item);
        }
    }

    public class GridColumnSummaryItemCollection : Collection<GridSummaryItem>
    {
        public void AddRange(GridSummaryItem[] items)
        {
            foreach (var item in items)
                Add(item);
        }
    }

    public class ViewRepositoryCollection : Collection<BaseView>
    {
        public void AddRange(BaseView[] views)
        {
            foreach (var view in views)
                Add(view);
        }
    }

    /// <summary>
    /// The grid control: shows its <see cref="MainView"/> over <see cref="DataSource"/> in a DataGridView inside.
    /// </summary>
    public class GridControl : UserControl, ISupportInitialize, IToolTipOwner
    {
        private object dataSource;
        private string dataMember = string.Empty;
        private BaseView mainView;
        private ToolTipController toolTipController;
        private int initCount;

        public GridControl()
        {
            Inner = new InnerGrid { Dock = DockStyle.Fill };
            Controls.Add(Inner);
            Inner.MouseDown += (s, e) => OnMouseDown(e);
            Inner.MouseUp += (s, e) => OnMouseUp(e);
            Inner.MouseClick += (s, e) => OnMouseClick(e);
            Inner.MouseDoubleClick += (s, e) => OnMouseDoubleClick(e);
            Inner.MouseMove += (s, e) => OnMouseMove(e);
            Inner.KeyDown += (s, e) => OnKeyDown(e);
            Inner.KeyUp += (s, e) => OnKeyUp(e);
            Inner.DoubleClick += (s, e) => OnDoubleClick(e);
            Inner.Click += (s, e) => OnClick(e);
        }

        internal InnerGrid Inner { get; }

        internal const int InvalidRowHandle = int.MinValue;

        public object DataSource
        {
            get { return dataSource; }
            set
            {
                dataSource = value;
                (mainView as ColumnView)?.OnDataSourceChanged();
            }
        }

        public string DataMember
        {
            get { return dataMember; }
            set
            {
                dataMember = value ?? string.Empty;
                (mainView as ColumnView)?.OnDataSourceChanged();
            }
        }

        public BaseView MainView
        {
            get { return mainView; }
            set
            {
                if (mainView == value)
                    return;
                var old = mainView;
                mainView = value;
                if (old != null && old.GridControl == this)
                    old.Detach();
                if (value != null)
                {
                    if (!ViewCollection.Contains(value))
                        ViewCollection.Add(value);
                    value.GridControl = this;
                }
            }
        }

        public ViewRepositoryCollection ViewCollection { get; } = new ViewRepositoryCollection();
        public RepositoryItemCollection RepositoryItems { get; } = new RepositoryItemCollection();

        public ToolTipController ToolTipController
        {
            get { return toolTipController; }
            set
            {
                toolTipController?.Detach(Inner);
                toolTipController = value;
                toolTipController?.Attach(Inner);
            }
        }

        internal bool Initializing => initCount > 0;

        public void BeginInit()
        {
            initCount++;
        }

        public void EndInit()
        {
            if (initCount > 0)
                initCount--;
            if (initCount == 0)
                (mainView as ColumnView)?.OnDataSourceChanged();
        }

        /// <summary>The rows of the data source as a list.</summary>
        internal IList GetList()
        {
            if (dataSource == null)
                return null;
            return ListBindingHelper.GetList(dataSource, dataMember) as IList;
        }
    }

    /// <summary>
    /// The DataGridView that grids and tree lists show their rows in (virtual mode: cell values come from the owner),
    /// with in-place editing through the editors of the columns' repository items.
    /// </summary>
    internal class InnerGrid : DataGridView
    {
        private BaseEdit activeEditor;
        private int editRow = -1, editColumn = -1;
        private bool closingEditor;

        public InnerGrid()
        {
            VirtualMode = true;
            ReadOnly = false;
            AllowUserToAddRows = false;
            AllowUserToDeleteRows = false;
            AllowUserToResizeRows = false;
            AllowUserToOrderColumns = true;
            AutoGenerateColumns = false;
            RowHeadersWidth = 24;
            SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            MultiSelect = false;
            EditMode = DataGridViewEditMode.EditProgrammatically;
            BackgroundColor = SystemColors.Window;
            BorderStyle = System.Windows.Forms.BorderStyle.None;
            ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.DisableResizing;
            StandardTab = true;
        }

        /// <summary>Asked before an editor opens in a cell: the repository item to edit with, or null when the cell is not editable.</summary>
        public Func<int, int, RepositoryItem> EditorFor;
        public Func<int, int, object> CellValueOf;
        public Action<int, int, object> StoreCellValue;
        public Func<bool> ShowingEditor;
        public Action ShownEditor;

        public BaseEdit ActiveEditor => activeEditor;

        /// <summary>Enter and Escape in the cell's editor are the editor's own (posting it, or picking a drop-down row).</summary>
        protected override bool ProcessDialogKey(Keys keyData)
        {
            if (activeEditor != null && activeEditor.ContainsFocus && (keyData == Keys.Enter || keyData == Keys.Escape))
                return false;
            return base.ProcessDialogKey(keyData);
        }

        /// <summary>Opens the in-place editor in the current cell; false when the cell cannot be edited.</summary>
        public bool ShowEditor()
        {
            var cell = CurrentCell;
            if (cell == null || activeEditor != null || EditorFor == null)
                return activeEditor != null;
            var item = EditorFor(cell.RowIndex, cell.ColumnIndex);
            if (item == null)
                return false;
            if (ShowingEditor != null && !ShowingEditor())
                return false;
            var editor = item.CreateEditor();
            item.Attach(editor);
            editor.ChangeValue(CellValueOf(cell.RowIndex, cell.ColumnIndex), false);
            editor.Bounds = GetCellDisplayRectangle(cell.ColumnIndex, cell.RowIndex, false);
            editRow = cell.RowIndex;
            editColumn = cell.ColumnIndex;
            activeEditor = editor;
            Controls.Add(editor);
            editor.Leave += (s, e) => BeginInvoke(new Action(() => { if (activeEditor == editor && !editor.ContainsFocus) CloseEditor(true); }));
            editor.KeyDown += OnEditorKeyDown;
            editor.Focus();
            ShownEditor?.Invoke();
            return true;
        }

        private void OnEditorKeyDown(object sender, KeyEventArgs e)
        {
            // An open drop-down takes Enter and Escape itself.
            if ((sender as LookUpEditBase)?.IsPopupOpen == true)
                return;
            if (e.KeyCode == Keys.Enter)
            {
                CloseEditor(true);
                e.Handled = true;
            }
            else if (e.KeyCode == Keys.Escape)
            {
                CloseEditor(false);
                e.Handled = true;
            }
        }

        /// <summary>Writes the editor's value into the row (when <paramref name="post"/>) and keeps the editor open.</summary>
        public void PostEditor()
        {
            if (activeEditor == null || editRow < 0 || editRow >= RowCount)
                return;
            activeEditor.CommitText();
            StoreCellValue?.Invoke(editRow, editColumn, activeEditor.EditValue);
            // Storing may rebuild the rows, which closes the editor.
            if (editRow >= 0)
                InvalidateRow(editRow);
        }

        public void CloseEditor(bool post)
        {
            if (activeEditor == null || closingEditor)
                return;
            closingEditor = true;
            try
            {
                if (post)
                    PostEditor();
                var editor = activeEditor;
                var hadFocus = editor.ContainsFocus;
                activeEditor = null;
                editRow = editColumn = -1;
                Controls.Remove(editor);
                editor.Dispose();
                // A closed editor hands the keyboard back to its grid.
                if (hadFocus)
                    Focus();
            }
            finally
            {
                closingEditor = false;
            }
        }

        protected override void OnCurrentCellChanged(EventArgs e)
        {
            CloseEditor(true);
            base.OnCurrentCellChanged(e);
        }

        protected override void OnCellDoubleClick(DataGridViewCellEventArgs e)
        {
            base.OnCellDoubleClick(e);
        }

        protected override void OnCellClick(DataGridViewCellEventArgs e)
        {
            base.OnCellClick(e);
            if (e.RowIndex >= 0 && e.ColumnIndex >= 0 && CurrentCell != null && CurrentCell.RowIndex == e.RowIndex && CurrentCell.ColumnIndex == e.ColumnIndex)
                ShowEditor();
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            if (e.KeyCode == Keys.F2 || (e.KeyCode == Keys.Enter && activeEditor == null && CurrentCell != null))
            {
                if (ShowEditor())
                {
                    e.Handled = true;
                    return;
                }
            }
            base.OnKeyDown(e);
        }

        protected override void OnScroll(ScrollEventArgs e)
        {
            CloseEditor(true);
            base.OnScroll(e);
        }

        protected override void OnColumnWidthChanged(DataGridViewColumnEventArgs e)
        {
            base.OnColumnWidthChanged(e);
            if (activeEditor != null && editRow >= 0)
                activeEditor.Bounds = GetCellDisplayRectangle(editColumn, editRow, false);
        }

        protected override void OnDataError(bool displayErrorDialogIfNoHandler, DataGridViewDataErrorEventArgs e)
        {
            e.ThrowException = false;
        }
    }

    /// <summary>Reads and writes a row's field by name (a dotted path reads nested objects).</summary>
    internal static class FieldAccess
    {
        public static PropertyDescriptor Find(object row, string field)
        {
            if (row == null || string.IsNullOrEmpty(field))
                return null;
            return TypeDescriptor.GetProperties(row).Find(field, false);
        }

        public static bool Has(object row, string field)
        {
            if (row == null || string.IsNullOrEmpty(field))
                return false;
            if (Find(row, field) != null)
                return true;
            var dot = field.IndexOf('.');
            return dot > 0 && Find(row, field.Substring(0, dot)) != null;
        }

        public static object Get(object row, string field)
        {
            if (row == null || string.IsNullOrEmpty(field))
                return null;
            var property = Find(row, field);
            if (property != null)
                return property.GetValue(row);
            var dot = field.IndexOf('.');
            if (dot <= 0)
                return null;
            var first = Find(row, field.Substring(0, dot));
            return first == null ? null : Get(first.GetValue(row), field.Substring(dot + 1));
        }

        public static Type TypeOf(object row, string field)
        {
            return Find(row, field)?.PropertyType;
        }

        public static void Set(object row, string field, object value)
        {
            var property = Find(row, field);
            if (property == null || property.IsReadOnly)
                return;
            var type = Nullable.GetUnderlyingType(property.PropertyType) ?? property.PropertyType;
            if (value != null && !type.IsInstanceOfType(value))
            {
                try
                {
                    if (value is IConvertible && typeof(IConvertible).IsAssignableFrom(type) && !type.IsEnum)
                        value = Convert.ChangeType(value, type, CultureInfo.CurrentCulture);
                    else
                    {
                        var converter = TypeDescriptor.GetConverter(type);
                        if (converter.CanConvertFrom(value.GetType()))
                            value = converter.ConvertFrom(null, CultureInfo.CurrentCulture, value);
                    }
                }
                catch (Exception ex) when (ex is FormatException || ex is InvalidCastException || ex is OverflowException || ex is NotSupportedException || ex is ArgumentException)
                {
                    return;
                }
            }
            if (value == null && type.IsValueType && Nullable.GetUnderlyingType(property.PropertyType) == null)
                return;
            property.SetValue(row, value);
        }

        /// <summary>Compares two cell values for sorting.</summary>
        public static int Compare(object a, object b)
        {
            if (a == null || a is DBNull)
                return b == null || b is DBNull ? 0 : -1;
            if (b == null || b is DBNull)
                return 1;
            if (a is string && b is string)
                return string.Compare((string)a, (string)b, StringComparison.CurrentCultureIgnoreCase);
            if (a is IComparable && a.GetType() == b.GetType())
                return ((IComparable)a).CompareTo(b);
            return string.Compare(Convert.ToString(a, CultureInfo.CurrentCulture), Convert.ToString(b, CultureInfo.CurrentCulture), StringComparison.CurrentCultureIgnoreCase);
        }

        /// <summary>The editor for a value of a type when a column names none.</summary>
        public static RepositoryItem DefaultEditor(Type type)
        {
            type = type == null ? null : Nullable.GetUnderlyingType(type) ?? type;
            if (type == typeof(bool))
                return new RepositoryItemCheckEdit();
            if (type == typeof(DateTime))
                return new RepositoryItemDateEdit();
            if (type == typeof(decimal) || type == typeof(int) || type == typeof(long) || type == typeof(double) || type == typeof(float) || type == typeof(short))
                return new RepositoryItemSpinEdit();
            return new RepositoryItemTextEdit();
        }
    }
}

namespace DevExpress.XtraGrid.Columns
{
    public class OptionsColumn
    {
        public bool AllowEdit { get; set; } = true;
        public bool ReadOnly { get; set; }
        public bool AllowMove { get; set; } = true;
        public DefaultBoolean AllowSort { get; set; } = DefaultBoolean.Default;
    }

    /// <summary>A column of a grid view: the row field it shows (<see cref="FieldName"/>), its caption, format and editor.</summary>
    public class GridColumn : ColumnBase
    {
        public GridColumn()
        {
            DisplayFormat = new FormatInfo();
            SummaryItem = new GridColumnSummaryItem(SummaryItemType.None, null, null);
        }

        internal ColumnView View { get; set; }

        public OptionsColumn OptionsColumn { get; } = new OptionsColumn();
        public FormatInfo DisplayFormat { get; }
        /// <summary>
        /// Stored only: sorting here always compares the cell values through FieldAccess.Compare,
        /// whatever this says, while DevExpress sorts by display text for DisplayText and raises
        /// its custom sort event for Custom.
        /// </summary>
        public ColumnSortMode SortMode { get; set; }
        internal ColumnSortOrder SortOrder { get; set; }
        public GridColumnSummaryItemCollection Summary { get; } = new GridColumnSummaryItemCollection();
        public GridColumnSummaryItem SummaryItem { get; }

        internal override void RefreshOwner()
        {
            View?.RefreshColumns();
        }
    }

    public class GridColumnCollection : ColumnCollectionBase<GridColumn>
    {
        private readonly ColumnView view;

        internal GridColumnCollection(ColumnView view)
        {
            this.view = view;
        }

        internal override void SetOwner(GridColumn column, bool owned)
        {
            column.View = owned ? view : null;
        }

        internal override void RefreshOwner()
        {
            view.RefreshColumns();
        }

        /// <summary>Adds a shown column for a field.</summary>
        public GridColumn AddField(string fieldName)
        {
            var column = new GridColumn { FieldName = fieldName, Name = "col" + fieldName };
            Add(column);
            column.VisibleIndex = Count - 1;
            return column;
        }
    }

    public class GridColumnSortInfo
    {
        public GridColumnSortInfo(GridColumn column, ColumnSortOrder sortOrder)
        {
            Column = column;
            SortOrder = sortOrder;
        }

        internal GridColumn Column { get; }
        internal ColumnSortOrder SortOrder { get; }
    }

    public class GridColumnSortInfoCollection : Collection<GridColumnSortInfo>
    {
        internal event EventHandler Changed;

        public void AddRange(GridColumnSortInfo[] infos)
        {
            foreach (var info in infos)
                Items.Add(info);
            Changed?.Invoke(this, EventArgs.Empty);
        }

        protected override void InsertItem(int index, GridColumnSortInfo item)
        {
            base.InsertItem(index, item);
            Changed?.Invoke(this, EventArgs.Empty);
        }

        protected override void ClearItems()
        {
            base.ClearItems();
            Changed?.Invoke(this, EventArgs.Empty);
        }
    }
}

namespace DevExpress.XtraGrid.Views.Base
{
    public enum ShowFilterPanelMode { Default, ShowAlways, Never }

    public class FocusedRowChangedEventArgs : EventArgs
    {
        public FocusedRowChangedEventArgs(int prevFocusedRowHandle, int focusedRowHandle)
        {
            PrevFocusedRowHandle = prevFocusedRowHandle;
            FocusedRowHandle = focusedRowHandle;
        }

        internal int PrevFocusedRowHandle { get; }
        public int FocusedRowHandle { get; }
    }

    public delegate void FocusedRowChangedEventHandler(object sender, FocusedRowChangedEventArgs e);

    public class CustomColumnDisplayTextEventArgs : EventArgs
    {
        public CustomColumnDisplayTextEventArgs(GridColumn column, object value, string displayText, int listSourceRowIndex)
        {
            Column = column;
            Value = value;
            DisplayText = displayText;
            ListSourceRowIndex = listSourceRowIndex;
        }

        public GridColumn Column { get; }
        public object Value { get; }
        public string DisplayText { get; set; }
        public int ListSourceRowIndex { get; }
    }

    public delegate void CustomColumnDisplayTextEventHandler(object sender, CustomColumnDisplayTextEventArgs e);

    /// <summary>Arguments of drawing one cell: the handler may change its appearance or text.</summary>
    public class RowCellCustomDrawEventArgs : EventArgs
    {
        public RowCellCustomDrawEventArgs(int rowHandle, GridColumn column, object cellValue, string displayText, AppearanceObject appearance, Rectangle bounds)
        {
            RowHandle = rowHandle;
            Column = column;
            CellValue = cellValue;
            DisplayText = displayText;
            Appearance = appearance;
            Bounds = bounds;
        }

        public int RowHandle { get; }
        public GridColumn Column { get; }
        public object CellValue { get; }
        public string DisplayText { get; set; }
        public AppearanceObject Appearance { get; }
        internal Rectangle Bounds { get; }
        /// <summary>
        /// Handled is never read in this stub, and nothing is drawn by the handler. Only a changed
        /// DisplayText and the appearance's font, fore and back colours and horizontal alignment
        /// are taken back. In DevExpress, setting Handled to true stops the grid's own painting of
        /// the cell.
        /// </summary>
        public bool Handled { get; set; }
    }

    public delegate void RowCellCustomDrawEventHandler(object sender, RowCellCustomDrawEventArgs e);

    /// <summary>Asks whether a data source row is shown: set Visible and Handled to decide.</summary>
    public class RowFilterEventArgs : EventArgs
    {
        public RowFilterEventArgs(int listSourceRow, bool visible)
        {
            ListSourceRow = listSourceRow;
            Visible = visible;
        }

        public int ListSourceRow { get; }
        public bool Visible { get; set; }
        public bool Handled { get; set; }
    }

    public delegate void RowFilterEventHandler(object sender, RowFilterEventArgs e);

    /// <summary>Base of grid views.</summary>
    public class BaseView : Component, ISupportInitialize
    {
        private GridControl gridControl;

        public string Name { get; set; }

        public GridControl GridControl
        {
            get { return gridControl; }
            set
            {
                if (gridControl == value)
                    return;
                if (gridControl != null)
                    Detach();
                gridControl = value;
                if (value != null)
                {
                    if (value.MainView == null || value.MainView == this)
                    {
                        value.MainView = this;
                        Attach();
                    }
                }
            }
        }

        internal bool IsShown => gridControl != null && gridControl.MainView == this;

        internal virtual void Attach()
        {
        }

        internal virtual void Detach()
        {
        }

        public event EventHandler DoubleClick;
        public event EventHandler Click;

        internal void RaiseDoubleClick()
        {
            DoubleClick?.Invoke(this, EventArgs.Empty);
        }

        internal void RaiseClick()
        {
            Click?.Invoke(this, EventArgs.Empty);
        }

        public virtual void BeginInit()
        {
        }

        public virtual void EndInit()
        {
        }
    }

    /// <summary>A view of rows and columns: maps row handles (shown rows, after filter and sort) to data source rows.</summary>
    public class ColumnView : BaseView
    {
        private IList list;
        private IBindingList boundList;
        private List<int> rows = new List<int>();
        private int focusedRowHandle = GridControl.InvalidRowHandle;
        private int dataUpdateLevel;
        private int initLevel;
        private bool syncing;
        private string findFilterText = string.Empty;
        private readonly List<GridColumn> shownColumns = new List<GridColumn>();

        public ColumnView()
        {
            Columns = new GridColumnCollection(this);
            SortInfo.Changed += (s, e) => RefreshData();
        }

        public GridColumnCollection Columns { get; }
        public GridColumnSortInfoCollection SortInfo { get; } = new GridColumnSortInfoCollection();

        public event FocusedRowChangedEventHandler FocusedRowChanged;
        public event CustomColumnDisplayTextEventHandler CustomColumnDisplayText;
        public event RowCellCustomDrawEventHandler CustomDrawCell;
        public event RowFilterEventHandler CustomRowFilter;
        public event EventHandler RowCountChanged;
        public event CancelEventHandler ShowingEditor;
        public event EventHandler ShownEditor;

        internal InnerGrid Grid => IsShown ? GridControl.Inner : null;

        internal virtual bool Editable => true;
        internal virtual bool MultiSelect => false;

        public string FindFilterText
        {
            get { return findFilterText; }
            set { findFilterText = value ?? string.Empty; RefreshData(); }
        }

        public int RowCount => rows.Count;

        public BaseEdit ActiveEditor => Grid?.ActiveEditor;

        public int FocusedRowHandle
        {
            get { return focusedRowHandle; }
            set { SetFocusedRow(IsValidRowHandle(value) ? value : (rows.Count > 0 ? focusedRowHandle : GridControl.InvalidRowHandle), true); }
        }

        public GridColumn FocusedColumn
        {
            get
            {
                var grid = Grid;
                var index = grid?.CurrentCell?.ColumnIndex ?? -1;
                return index >= 0 && index < shownColumns.Count ? shownColumns[index] : null;
            }
        }

        public bool IsValidRowHandle(int rowHandle)
        {
            return rowHandle >= 0 && rowHandle < rows.Count;
        }

        /// <summary>The shown row's index in the data source, or -1.</summary>
        internal int GetDataSourceRowIndex(int rowHandle)
        {
            return IsValidRowHandle(rowHandle) ? rows[rowHandle] : -1;
        }

        /// <summary>The handle of a data source row, or the invalid handle when it is not shown.</summary>
        public int GetRowHandle(int dataSourceIndex)
        {
            var handle = rows.IndexOf(dataSourceIndex);
            return handle < 0 ? GridControl.InvalidRowHandle : handle;
        }

        public object GetRow(int rowHandle)
        {
            var index = GetDataSourceRowIndex(rowHandle);
            return index >= 0 && list != null && index < list.Count ? list[index] : null;
        }

        /// <summary>The row as <typeparamref name="T"/>, or null when it is not one.</summary>
        public T GetRow<T>(int rowHandle) where T : class
        {
            return GetRow(rowHandle) as T;
        }

        public object GetFocusedRow()
        {
            return GetRow(focusedRowHandle);
        }

        public T GetFocusedRow<T>() where T : class
        {
            return GetFocusedRow() as T;
        }

        public int[] GetSelectedRows()
        {
            var grid = Grid;
            if (grid == null)
                return IsValidRowHandle(focusedRowHandle) ? new[] { focusedRowHandle } : new int[0];
            var selected = grid.SelectedRows.Cast<DataGridViewRow>().Select(r => r.Index).Where(IsValidRowHandle).OrderBy(i => i).ToList();
            if (selected.Count == 0 && IsValidRowHandle(focusedRowHandle))
                selected.Add(focusedRowHandle);
            return selected.ToArray();
        }

        /// <summary>The selected rows that are <typeparamref name="T"/>s, in row order.</summary>
        public IEnumerable<T> GetSelectedRecords<T>() where T : class
        {
            return GetSelectedRows().Select(GetRow).OfType<T>().ToList();
        }

        public void SelectRow(int rowHandle)
        {
            var grid = Grid;
            if (grid != null && IsValidRowHandle(rowHandle))
                grid.Rows[rowHandle].Selected = true;
        }

        internal object GetRowCellValue(int rowHandle, GridColumn column)
        {
            return column == null ? null : FieldAccess.Get(GetRow(rowHandle), column.FieldName);
        }

        /// <summary>The text a cell shows (display format, editor, CustomColumnDisplayText).</summary>
        public string GetRowCellDisplayText(int rowHandle, GridColumn column)
        {
            return column == null ? string.Empty : GetDisplayText(column, GetRowCellValue(rowHandle, column), GetDataSourceRowIndex(rowHandle));
        }

        public object GetListSourceRowCellValue(int listSourceRowIndex, GridColumn column)
        {
            if (list == null || column == null || listSourceRowIndex < 0 || listSourceRowIndex >= list.Count)
                return null;
            return FieldAccess.Get(list[listSourceRowIndex], column.FieldName);
        }

        internal void SetRowCellValue(int rowHandle, GridColumn column, object value)
        {
            var row = GetRow(rowHandle);
            if (row == null || column == null)
                return;
            FieldAccess.Set(row, column.FieldName, value);
            Grid?.InvalidateRow(rowHandle);
        }

        public void BeginDataUpdate()
        {
            dataUpdateLevel++;
        }

        public void EndDataUpdate()
        {
            if (dataUpdateLevel > 0)
                dataUpdateLevel--;
            if (dataUpdateLevel == 0)
                RefreshData();
        }

        public void PostEditor()
        {
            Grid?.PostEditor();
        }

        public override void BeginInit()
        {
            initLevel++;
        }

        public override void EndInit()
        {
            if (initLevel > 0)
                initLevel--;
            if (initLevel == 0)
                OnDataSourceChanged();
        }

        private bool attached;

        /// <summary>Applies the view's options to the grid it is shown in.</summary>
        internal virtual void ApplyOptions()
        {
            var grid = Grid;
            if (grid != null)
                grid.MultiSelect = MultiSelect;
        }

        internal override void Attach()
        {
            if (attached)
            {
                ApplyOptions();
                OnDataSourceChanged();
                return;
            }
            attached = true;
            var grid = GridControl.Inner;
            grid.CellValueNeeded += OnCellValueNeeded;
            grid.CellFormatting += OnCellFormatting;
            grid.CurrentCellChanged += OnCurrentCellChanged;
            grid.ColumnHeaderMouseClick += OnColumnHeaderMouseClick;
            grid.CellContentClick += OnCellContentClick;
            grid.CellDoubleClick += OnCellDoubleClick;
            grid.CellClick += OnCellClick;
            grid.ColumnWidthChanged += OnColumnWidthChanged;
            grid.EditorFor = EditorFor;
            grid.CellValueOf = (r, c) => GetRowCellValue(r, c < shownColumns.Count ? shownColumns[c] : null);
            grid.StoreCellValue = (r, c, v) => { if (c < shownColumns.Count) SetRowCellValue(r, shownColumns[c], v); };
            grid.ShowingEditor = () =>
            {
                var args = new CancelEventArgs();
                ShowingEditor?.Invoke(this, args);
                return !args.Cancel;
            };
            grid.ShownEditor = () => ShownEditor?.Invoke(this, EventArgs.Empty);
            ApplyOptions();
            OnDataSourceChanged();
        }

        internal override void Detach()
        {
            var grid = GridControl?.Inner;
            if (grid == null || !attached)
                return;
            attached = false;
            grid.CellValueNeeded -= OnCellValueNeeded;
            grid.CellFormatting -= OnCellFormatting;
            grid.CurrentCellChanged -= OnCurrentCellChanged;
            grid.ColumnHeaderMouseClick -= OnColumnHeaderMouseClick;
            grid.CellContentClick -= OnCellContentClick;
            grid.CellDoubleClick -= OnCellDoubleClick;
            grid.CellClick -= OnCellClick;
            grid.ColumnWidthChanged -= OnColumnWidthChanged;
            grid.EditorFor = null;
        }

        /// <summary>Takes the grid's data source anew.</summary>
        internal void OnDataSourceChanged()
        {
            if (boundList != null)
                boundList.ListChanged -= OnListChanged;
            var source = GridControl?.MainView == this ? GridControl.GetList() : null;
            list = source;
            boundList = source as IBindingList;
            if (boundList != null)
                boundList.ListChanged += OnListChanged;
            var bindingSource = GridControl?.DataSource as BindingSource;
            if (bindingSource != null)
            {
                bindingSource.PositionChanged -= OnPositionChanged;
                bindingSource.PositionChanged += OnPositionChanged;
            }
            RefreshColumns();
            RefreshData();
        }

        private void OnListChanged(object sender, ListChangedEventArgs e)
        {
            if (e.ListChangedType == ListChangedType.ItemChanged && rows.Count == list.Count && CustomRowFilter == null && SortInfo.Count == 0 && string.IsNullOrEmpty(findFilterText))
            {
                var handle = GetRowHandle(e.NewIndex);
                var grid = Grid;
                if (IsValidRowHandle(handle) && grid != null && handle < grid.RowCount)
                    grid.InvalidateRow(handle);
                return;
            }
            if (e.ListChangedType == ListChangedType.PropertyDescriptorAdded || e.ListChangedType == ListChangedType.PropertyDescriptorChanged || e.ListChangedType == ListChangedType.PropertyDescriptorDeleted)
                RefreshColumns();
            RefreshData();
        }

        private void OnPositionChanged(object sender, EventArgs e)
        {
            if (syncing)
                return;
            var position = ((BindingSource)sender).Position;
            var handle = GetRowHandle(position);
            if (IsValidRowHandle(handle))
                SetFocusedRow(handle, true);
        }

        /// <summary>Rebuilds the shown columns from <see cref="Columns"/> (by VisibleIndex).</summary>
        internal void RefreshColumns()
        {
            shownColumns.Clear();
            shownColumns.AddRange(Columns.Where(c => c.Visible).OrderBy(c => c.VisibleIndex).ThenBy(c => Columns.IndexOf(c)));
            var grid = Grid;
            if (grid == null)
                return;
            grid.CloseEditor(false);
            grid.Columns.Clear();
            foreach (var column in shownColumns)
            {
                DataGridViewColumn gridColumn;
                var type = list != null && list.Count > 0 ? FieldAccess.TypeOf(list[0], column.FieldName) : null;
                if (column.ColumnEdit is RepositoryItemCheckEdit || (column.ColumnEdit == null && (type == typeof(bool) || type == typeof(bool?))))
                    gridColumn = new DataGridViewCheckBoxColumn();
                else if (column.ColumnEdit is RepositoryItemButtonEdit && ((RepositoryItemButtonEdit)column.ColumnEdit).TextEditStyle == XtraEditors.Controls.TextEditStyles.HideTextEditor)
                    gridColumn = new DataGridViewButtonColumn();
                else
                    gridColumn = new DataGridViewTextBoxColumn();
                gridColumn.HeaderText = column.GetCaption();
                gridColumn.Name = column.Name ?? column.FieldName;
                gridColumn.Width = column.Width > 0 ? column.Width : 75;
                gridColumn.SortMode = DataGridViewColumnSortMode.Programmatic;
                gridColumn.ReadOnly = true;
                if (column.AppearanceHeader.Font != null)
                    gridColumn.HeaderCell.Style.Font = column.AppearanceHeader.Font;
                grid.Columns.Add(gridColumn);
            }
            if (shownColumns.Count > 0)
                grid.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
            grid.RowCount = grid.Columns.Count > 0 ? rows.Count : 0;
        }

        /// <summary>Applies filter and sort again and shows the rows.</summary>
        public void RefreshData()
        {
            if (dataUpdateLevel > 0 || initLevel > 0)
                return;
            var focusedRow = GetFocusedRow();
            var oldCount = rows.Count;
            rows = new List<int>();
            if (list != null)
            {
                for (var i = 0; i < list.Count; i++)
                    if (IsRowShown(i))
                        rows.Add(i);
                Sort();
            }
            var grid = Grid;
            if (grid != null)
            {
                ApplyOptions();
                grid.CloseEditor(false);
                if (grid.Columns.Count == 0 && shownColumns.Count > 0)
                    RefreshColumns();
                grid.RowCount = 0;
                grid.RowCount = grid.Columns.Count > 0 ? rows.Count : 0;
                grid.Invalidate();
            }
            var handle = GridControl.InvalidRowHandle;
            if (focusedRow != null && list != null)
            {
                var index = list.IndexOf(focusedRow);
                handle = GetRowHandle(index);
            }
            if (!IsValidRowHandle(handle) && rows.Count > 0)
            {
                var bindingSource = GridControl?.DataSource as BindingSource;
                handle = bindingSource != null ? GetRowHandle(bindingSource.Position) : GridControl.InvalidRowHandle;
                if (!IsValidRowHandle(handle))
                    handle = 0;
            }
            SetFocusedRow(handle, true);
            if (oldCount != rows.Count)
                RowCountChanged?.Invoke(this, EventArgs.Empty);
        }

        private bool IsRowShown(int index)
        {
            if (CustomRowFilter != null)
            {
                var args = new RowFilterEventArgs(index, true);
                CustomRowFilter(this, args);
                if (args.Handled)
                    return args.Visible;
            }
            if (!string.IsNullOrEmpty(findFilterText))
            {
                var row = list[index];
                return shownColumns.Any(c => GetDisplayText(c, FieldAccess.Get(row, c.FieldName), index).IndexOf(findFilterText, StringComparison.CurrentCultureIgnoreCase) >= 0);
            }
            return true;
        }

        private void Sort()
        {
            var keys = new List<GridColumnSortInfo>(SortInfo);
            foreach (var column in Columns)
                if (column.SortOrder != ColumnSortOrder.None && keys.All(k => k.Column != column))
                    keys.Insert(0, new GridColumnSortInfo(column, column.SortOrder));
            keys.RemoveAll(k => k.Column == null || k.SortOrder == ColumnSortOrder.None);
            if (keys.Count == 0)
                return;
            var order = rows.Select((index, position) => new { index, position }).ToList();
            order.Sort((a, b) =>
            {
                foreach (var key in keys)
                {
                    var result = FieldAccess.Compare(FieldAccess.Get(list[a.index], key.Column.FieldName), FieldAccess.Get(list[b.index], key.Column.FieldName));
                    if (result != 0)
                        return key.SortOrder == ColumnSortOrder.Descending ? -result : result;
                }
                return a.position.CompareTo(b.position);
            });
            rows = order.Select(o => o.index).ToList();
        }

        private void SetFocusedRow(int handle, bool moveGrid)
        {
            var previous = focusedRowHandle;
            focusedRowHandle = handle;
            var grid = Grid;
            if (moveGrid && grid != null && IsValidRowHandle(handle) && handle < grid.RowCount && grid.Columns.Count > 0)
            {
                var current = grid.CurrentCell;
                if (current == null || current.RowIndex != handle)
                {
                    syncing = true;
                    try
                    {
                        var column = current?.ColumnIndex ?? grid.Columns.Cast<DataGridViewColumn>().First(c => c.Visible).Index;
                        grid.CurrentCell = grid.Rows[handle].Cells[column];
                    }
                    catch (InvalidOperationException)
                    {
                    }
                    finally
                    {
                        syncing = false;
                    }
                }
            }
            if (previous != handle)
            {
                SyncPosition();
                FocusedRowChanged?.Invoke(this, new FocusedRowChangedEventArgs(previous, handle));
            }
        }

        private void SyncPosition()
        {
            var bindingSource = GridControl?.DataSource as BindingSource;
            var index = GetDataSourceRowIndex(focusedRowHandle);
            if (bindingSource == null || index < 0 || bindingSource.Position == index || syncing)
                return;
            syncing = true;
            try
            {
                bindingSource.Position = index;
            }
            finally
            {
                syncing = false;
            }
        }

        private void OnCurrentCellChanged(object sender, EventArgs e)
        {
            if (syncing)
                return;
            var cell = Grid?.CurrentCell;
            if (cell != null)
                SetFocusedRow(cell.RowIndex, false);
        }

        private RepositoryItem EditorFor(int row, int column)
        {
            if (column < 0 || column >= shownColumns.Count || !IsValidRowHandle(row))
                return null;
            var gridColumn = shownColumns[column];
            if (!Editable || !gridColumn.OptionsColumn.AllowEdit || gridColumn.OptionsColumn.ReadOnly)
                return null;
            var item = gridColumn.ColumnEdit;
            if (item is RepositoryItemCheckEdit)
                return null;
            if (item is RepositoryItemButtonEdit && ((RepositoryItemButtonEdit)item).TextEditStyle == XtraEditors.Controls.TextEditStyles.HideTextEditor)
                return null;
            var property = FieldAccess.Find(GetRow(row), gridColumn.FieldName);
            if (property == null || (property.IsReadOnly && item == null))
                return null;
            return item ?? FieldAccess.DefaultEditor(property.PropertyType);
        }

        internal string GetDisplayText(GridColumn column, object value, int listSourceIndex)
        {
            string text;
            if (!column.DisplayFormat.IsEmpty)
                text = column.DisplayFormat.GetDisplayText(value);
            else if (column.ColumnEdit != null)
                text = column.ColumnEdit.GetDisplayText(value);
            else
                text = value == null ? string.Empty : Convert.ToString(value, CultureInfo.CurrentCulture);
            if (CustomColumnDisplayText != null)
            {
                var args = new CustomColumnDisplayTextEventArgs(column, value, text, listSourceIndex);
                CustomColumnDisplayText(this, args);
                text = args.DisplayText;
            }
            return text ?? string.Empty;
        }

        private void OnCellValueNeeded(object sender, DataGridViewCellValueEventArgs e)
        {
            if (e.ColumnIndex < 0 || e.ColumnIndex >= shownColumns.Count || !IsValidRowHandle(e.RowIndex))
                return;
            var column = shownColumns[e.ColumnIndex];
            var value = GetRowCellValue(e.RowIndex, column);
            var gridColumn = Grid.Columns[e.ColumnIndex];
            if (gridColumn is DataGridViewCheckBoxColumn)
                e.Value = value is bool && (bool)value;
            else if (gridColumn is DataGridViewButtonColumn)
            {
                var button = ((RepositoryItemButtonEdit)column.ColumnEdit).Buttons.FirstOrDefault();
                e.Value = button?.GlyphText ?? column.GetCaption();
            }
            else
                e.Value = GetDisplayText(column, value, GetDataSourceRowIndex(e.RowIndex));
        }

        private void OnCellFormatting(object sender, DataGridViewCellFormattingEventArgs e)
        {
            if (e.ColumnIndex < 0 || e.ColumnIndex >= shownColumns.Count || !IsValidRowHandle(e.RowIndex))
                return;
            var column = shownColumns[e.ColumnIndex];
            var appearance = new AppearanceObject();
            var cell = column.AppearanceCell;
            appearance.Font = cell.Font ?? Grid?.Font ?? Control.DefaultFont;
            if (cell.HasForeColor) appearance.ForeColor = cell.ForeColor;
            if (cell.HasBackColor) appearance.BackColor = cell.BackColor;
            appearance.TextOptions.HAlignment = cell.TextOptions.HAlignment;
            var grid = Grid;
            var text = e.Value as string;
            if (CustomDrawCell != null)
            {
                var args = new RowCellCustomDrawEventArgs(e.RowIndex, column, GetRowCellValue(e.RowIndex, column), text, appearance,
                    grid.GetCellDisplayRectangle(e.ColumnIndex, e.RowIndex, false));
                CustomDrawCell(this, args);
                if (text != null && args.DisplayText != text)
                {
                    e.Value = args.DisplayText;
                    e.FormattingApplied = true;
                }
            }
            if (appearance.Font != null) e.CellStyle.Font = appearance.Font;
            if (appearance.HasForeColor) e.CellStyle.ForeColor = appearance.ForeColor;
            if (appearance.HasBackColor) e.CellStyle.BackColor = appearance.BackColor;
            var h = appearance.TextOptions.HAlignment;
            if (h == HorzAlignment.Far) e.CellStyle.Alignment = DataGridViewContentAlignment.MiddleRight;
            else if (h == HorzAlignment.Center) e.CellStyle.Alignment = DataGridViewContentAlignment.MiddleCenter;
        }

        private void OnColumnHeaderMouseClick(object sender, DataGridViewCellMouseEventArgs e)
        {
            if (e.Button != MouseButtons.Left || e.ColumnIndex < 0 || e.ColumnIndex >= shownColumns.Count)
                return;
            var column = shownColumns[e.ColumnIndex];
            if (column.OptionsColumn.AllowSort == DefaultBoolean.False || !AllowSort)
                return;
            // A header click always sorts by that one column alone and clears every other sort. In
            // DevExpress, Shift+click adds the column to the existing sort and Ctrl+click removes
            // its sort.
            var order = column.SortOrder == ColumnSortOrder.Ascending ? ColumnSortOrder.Descending : ColumnSortOrder.Ascending;
            foreach (var other in Columns)
                other.SortOrder = ColumnSortOrder.None;
            SortInfo.Clear();
            column.SortOrder = order;
            RefreshData();
            Grid.Columns[e.ColumnIndex].HeaderCell.SortGlyphDirection = order == ColumnSortOrder.Ascending ? SortOrder.Ascending : SortOrder.Descending;
        }

        internal virtual bool AllowSort => true;

        private void OnCellContentClick(object sender, DataGridViewCellEventArgs e)
        {
            if (e.ColumnIndex < 0 || e.ColumnIndex >= shownColumns.Count || !IsValidRowHandle(e.RowIndex))
                return;
            var column = shownColumns[e.ColumnIndex];
            var gridColumn = Grid.Columns[e.ColumnIndex];
            if (gridColumn is DataGridViewCheckBoxColumn && Editable && column.OptionsColumn.AllowEdit && !column.OptionsColumn.ReadOnly)
            {
                var value = GetRowCellValue(e.RowIndex, column);
                var editor = (column.ColumnEdit ?? new RepositoryItemCheckEdit()).CreateEditor();
                editor.ChangeValue(value, false);
                if (editor.ChangeValue(!(value is bool && (bool)value), true))
                    SetRowCellValue(e.RowIndex, column, editor.EditValue);
                editor.Dispose();
            }
            else if (gridColumn is DataGridViewButtonColumn)
            {
                var item = (RepositoryItemButtonEdit)column.ColumnEdit;
                var button = item.Buttons.FirstOrDefault();
                if (button != null)
                {
                    var editor = (ButtonEdit)item.CreateEditor();
                    editor.ChangeValue(GetRowCellValue(e.RowIndex, column), false);
                    editor.PerformButtonClick(button);
                    editor.Dispose();
                }
            }
        }

        private void OnCellClick(object sender, DataGridViewCellEventArgs e)
        {
            if (e.RowIndex >= 0)
                RaiseClick();
        }

        private void OnCellDoubleClick(object sender, DataGridViewCellEventArgs e)
        {
            if (e.RowIndex >= 0)
                RaiseDoubleClick();
        }

        private void OnColumnWidthChanged(object sender, DataGridViewColumnEventArgs e)
        {
            if (e.Column.Index < shownColumns.Count)
                shownColumns[e.Column.Index].WidthFromGrid(e.Column.Width);
        }

        internal List<GridColumn> ShownColumns => shownColumns;
    }
}

namespace DevExpress.XtraGrid.Views.Grid
{
    public enum DrawFocusRectStyle { None, CellFocus, RowFocus, RowFullFocus }

    public enum GroupFooterShowMode { Hidden, VisibleIfExpanded, VisibleAlways }

    public class GridOptionsBehavior
    {
        public bool Editable { get; set; } = true;
        public bool KeepFocusedRowOnUpdate { get; set; } = true;
        public bool ReadOnly { get; set; }
    }

    public class GridOptionsCustomization
    {
        public bool AllowColumnMoving { get; set; } = true;
        public bool AllowFilter { get; set; } = true;
        public bool AllowGroup { get; set; } = true;
        public bool AllowQuickHideColumns { get; set; } = true;
        public bool AllowSort { get; set; } = true;
    }

    public class GridOptionsMenu
    {
        public bool EnableColumnMenu { get; set; } = true;
        public bool EnableFooterMenu { get; set; } = true;
        public bool EnableGroupPanelMenu { get; set; } = true;
        public bool ShowGroupSortSummaryItems { get; set; } = true;
    }

    public class GridOptionsSelection
    {
        public bool EnableAppearanceFocusedCell { get; set; } = true;
        public bool MultiSelect { get; set; }
    }

    /// <summary>
    /// Apart from ShowIndicator and EnableAppearanceOddRow, which ApplyOptions reads, these
    /// settings are stored only. No footer, group panel, auto filter row or filter panel is ever
    /// shown here, unlike DevExpress, which shows them according to these options.
    /// </summary>
    public class GridOptionsView
    {
        public bool EnableAppearanceOddRow { get; set; }
        public GroupFooterShowMode GroupFooterShowMode { get; set; }
        public bool ShowAutoFilterRow { get; set; }
        public Base.ShowFilterPanelMode ShowFilterPanelMode { get; set; }
        public bool ShowFooter { get; set; }
        public bool ShowGroupExpandCollapseButtons { get; set; } = true;
        public bool ShowGroupPanel { get; set; } = true;
        public bool ShowIndicator { get; set; } = true;
    }

    public class GridViewAppearances
    {
        public AppearanceObject FocusedCell { get; } = new AppearanceObject();
        public AppearanceObject FocusedRow { get; } = new AppearanceObject();
        public AppearanceObject HideSelectionRow { get; } = new AppearanceObject();
        public AppearanceObject HorzLine { get; } = new AppearanceObject();
        public AppearanceObject OddRow { get; } = new AppearanceObject();
        public AppearanceObject SelectedRow { get; } = new AppearanceObject();
        public AppearanceObject Row { get; } = new AppearanceObject();
    }

    /// <summary>The table view of a grid: rows and columns with options, appearances and a saved layout.</summary>
    public class GridView : ColumnView
    {
        public GridView()
        {
        }

        public GridView(GridControl grid) : this()
        {
            GridControl = grid;
        }

        public GridViewAppearances Appearance { get; } = new GridViewAppearances();
        public GridOptionsBehavior OptionsBehavior { get; } = new GridOptionsBehavior();
        public GridOptionsCustomization OptionsCustomization { get; } = new GridOptionsCustomization();
        public GridOptionsMenu OptionsMenu { get; } = new GridOptionsMenu();
        public GridOptionsSelection OptionsSelection { get; } = new GridOptionsSelection();
        public GridOptionsView OptionsView { get; } = new GridOptionsView();
        public GridGroupSummaryItemCollection GroupSummary { get; } = new GridGroupSummaryItemCollection();
        public DrawFocusRectStyle FocusRectStyle { get; set; }
        /// <summary>
        /// Rows are never grouped in this stub, so this is a plain stored number. In DevExpress,
        /// GroupCount is read-only and counts the grouped columns.
        /// </summary>
        public int GroupCount { get; set; }

        internal override bool Editable => OptionsBehavior.Editable && !OptionsBehavior.ReadOnly;
        internal override bool MultiSelect => OptionsSelection.MultiSelect;
        internal override bool AllowSort => OptionsCustomization.AllowSort;

        internal override void ApplyOptions()
        {
            base.ApplyOptions();
            var grid = Grid;
            if (grid == null)
                return;
            grid.RowHeadersVisible = OptionsView.ShowIndicator;
                        grid.AllowUserToOrderColumns = OptionsCustomization.AllowColumnMoving;
            if (OptionsView.EnableAppearanceOddRow && Appearance.OddRow.HasBackColor)
                grid.AlternatingRowsDefaultCellStyle.BackColor = Appearance.OddRow.BackColor;
            if (Appearance.SelectedRow.HasBackColor)
                grid.DefaultCellStyle.SelectionBackColor = Appearance.SelectedRow.BackColor;
            if (Appearance.SelectedRow.HasForeColor)
                grid.DefaultCellStyle.SelectionForeColor = Appearance.SelectedRow.ForeColor;
        }

        public override void EndInit()
        {
            base.EndInit();
            ApplyOptions();
        }

        /// <summary>What is under a point of the grid: a row (its handle) and a column.</summary>
        public GridHitInfo CalcHitInfo(Point point)
        {
            var info = new GridHitInfo();
            var grid = Grid;
            if (grid == null)
                return info;
            var inner = grid.Parent == GridControl ? new Point(point.X - grid.Left, point.Y - grid.Top) : point;
            var hit = grid.HitTest(inner.X, inner.Y);
            if (hit.Type == DataGridViewHitTestType.Cell && IsValidRowHandle(hit.RowIndex))
            {
                info.RowHandle = hit.RowIndex;
                info.InRow = true;
                info.Column = hit.ColumnIndex >= 0 && hit.ColumnIndex < ShownColumns.Count ? ShownColumns[hit.ColumnIndex] : null;
            }
            else if (hit.Type == DataGridViewHitTestType.ColumnHeader)
                info.Column = hit.ColumnIndex >= 0 && hit.ColumnIndex < ShownColumns.Count ? ShownColumns[hit.ColumnIndex] : null;
            return info;
        }

        /// <summary>Writes the columns' order, width, visibility and sort to an XML file.</summary>
        public void SaveLayoutToXml(string xmlFile)
        {
            using (var writer = XmlWriter.Create(xmlFile, new XmlWriterSettings { Indent = true }))
            {
                writer.WriteStartElement("GridLayout");
                foreach (var column in Columns)
                {
                    writer.WriteStartElement("Column");
                    writer.WriteAttributeString("Name", column.Name ?? string.Empty);
                    writer.WriteAttributeString("FieldName", column.FieldName ?? string.Empty);
                    writer.WriteAttributeString("VisibleIndex", column.VisibleIndex.ToString(CultureInfo.InvariantCulture));
                    writer.WriteAttributeString("Width", column.Width.ToString(CultureInfo.InvariantCulture));
                    writer.WriteAttributeString("SortOrder", column.SortOrder.ToString());
                    writer.WriteEndElement();
                }
                writer.WriteEndElement();
            }
        }

        /// <summary>Reads back what <see cref="SaveLayoutToXml"/> wrote; columns not in the file are left as they are.</summary>
        public void RestoreLayoutFromXml(string xmlFile)
        {
            var document = new XmlDocument();
            document.Load(xmlFile);
            BeginDataUpdate();
            try
            {
                foreach (XmlElement element in document.GetElementsByTagName("Column"))
                {
                    var name = element.GetAttribute("Name");
                    var field = element.GetAttribute("FieldName");
                    var column = Columns.FirstOrDefault(c => !string.IsNullOrEmpty(name) && c.Name == name) ?? Columns.FirstOrDefault(c => c.FieldName == field);
                    if (column == null)
                        continue;
                    if (int.TryParse(element.GetAttribute("VisibleIndex"), NumberStyles.Integer, CultureInfo.InvariantCulture, out var index))
                        column.VisibleIndex = index;
                    if (int.TryParse(element.GetAttribute("Width"), NumberStyles.Integer, CultureInfo.InvariantCulture, out var width))
                        column.Width = width;
                    if (Enum.TryParse(element.GetAttribute("SortOrder"), out ColumnSortOrder order))
                        column.SortOrder = order;
                }
            }
            finally
            {
                EndDataUpdate();
            }
        }
    }
}

namespace DevExpress.XtraGrid.Views.Grid.ViewInfo
{
    public class GridHitInfo
    {
        public int RowHandle { get; internal set; } = GridControl.InvalidRowHandle;
        public GridColumn Column { get; internal set; }
        public bool InRow { get; internal set; }
    }
}
