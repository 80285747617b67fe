// Stand-in for the back-office host's completion editors (Brarovo.UI.Common): BrarovoCompletion, a look-up whose
// drop-down offers the entries of its data model (RepositoryItemBrarovoCompletion.DataModel) filtered by the typed
// text; the product search look-up of the order editor (BrarovoRepositoryItemSearchLookUpEdit); the product
// completion model (ProductCompletionModel); and the look-up of the host's screens (BrarovoLookUpEditControl).
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;
using Brarovo.Data;

namespace Brarovo.UI.Common
{
    public delegate void UpdateDisplayFilterHandler(object sender, DisplayFilterEventArgs e);

    /// <summary>
    /// The settings of a completion editor. With a <see cref="DataModel"/> the drop-down rows are the model's entries
    /// (read again when older than a second): a "Text" column with the entry's text, a "Value" column with the entry
    /// itself (the edit value), the model's popup columns and any designer column naming a property of the entry.
    /// Without a model the look-up shows its <c>DataSource</c> as usual.
    /// </summary>
    public class RepositoryItemBrarovoCompletion : RepositoryItemLookUpEdit
    {
        private CompletionDataModel dataModel;

        public CompletionDataModel DataModel
        {
            get { return dataModel; }
            set
            {
                dataModel = value;
                if (value == null)
                    return;
                DisplayMember = "Text";
                ValueMember = "Value";
                if (Columns.Count == 0)
                {
                    Columns.Add(new LookUpColumnInfo("Text", string.Empty));
                    foreach (var column in value.PopupColumns)
                        Columns.Add(new LookUpColumnInfo(column.FieldName, column.Caption));
                }
                DataSource = new CompletionEntries(this);
            }
        }

        /// <summary>The object the edited value belongs to (the designers leave it null).</summary>
        public object CurrentObject { get; set; }

        /// <summary>Whether typed text not among the entries may be added as a new entry (not offered here).</summary>
        public bool AddIfNotExists { get; set; }

        public bool ShowAddButton { get; set; }

        public bool ShowEditButton { get; set; }

        /// <summary>Whether a deleted entry whose text is typed exactly is still offered.</summary>
        public bool ExactNameDeletedITemsShow { get; set; }

        /// <summary>Whether the entries are sorted by their text.</summary>
        public bool SortData { get; set; }

        public int FirstColumnWidth { get; set; }

        public int PixelsPerColumn { get; set; }

        public bool UseDropDownRowsAsMaxCount { get; set; }

        /// <summary>The model's entries as the rows of a table, read again when older than a second.</summary>
        private sealed class CompletionEntries : IListSource
        {
            private readonly RepositoryItemBrarovoCompletion owner;
            private DataView rows;
            private DateTime readAt;

            public CompletionEntries(RepositoryItemBrarovoCompletion owner)
            {
                this.owner = owner;
            }

            public bool ContainsListCollection => false;

            public System.Collections.IList GetList()
            {
                if (rows == null || DateTime.UtcNow - readAt > TimeSpan.FromSeconds(1))
                {
                    rows = Read();
                    readAt = DateTime.UtcNow;
                }
                return rows;
            }

            private DataView Read()
            {
                var model = owner.dataModel;
                var table = new DataTable();
                table.Columns.Add("Text", typeof(string));
                table.Columns.Add("Value", typeof(object));
                var modelColumns = model?.PopupColumns ?? new CompletionColumn[0];
                foreach (var column in modelColumns.Where(c => !table.Columns.Contains(c.FieldName)))
                    table.Columns.Add(column.FieldName, typeof(string));
                var designerFields = owner.Columns.Select(c => c.FieldName).Where(f => !string.IsNullOrEmpty(f) && !table.Columns.Contains(f)).Distinct().ToList();
                foreach (var field in designerFields)
                    table.Columns.Add(field, typeof(object));
                if (model == null)
                    return table.DefaultView;
                var entries = model.GetEntries().Select(e => new { Entry = e, Text = model.GetEntryText(e) ?? string.Empty });
                if (owner.SortData)
                    entries = entries.OrderBy(e => e.Text, StringComparer.CurrentCultureIgnoreCase);
                if (model.CustomText != null)
                    table.Rows.Add(NewRow(table, model.CustomText, null));
                foreach (var entry in entries)
                {
                    var row = NewRow(table, entry.Text, entry.Entry);
                    foreach (var column in modelColumns)
                        row[column.FieldName] = column.Value(entry.Entry) ?? string.Empty;
                    foreach (var field in designerFields)
                        row[field] = TypeDescriptor.GetProperties(entry.Entry).Find(field, false)?.GetValue(entry.Entry) ?? DBNull.Value;
                    table.Rows.Add(row);
                }
                return table.DefaultView;
            }

            private static DataRow NewRow(DataTable table, string text, object value)
            {
                var row = table.NewRow();
                row["Text"] = text;
                row["Value"] = value ?? DBNull.Value;
                return row;
            }
        }
    }

    /// <summary>A completion editor: a look-up over <see cref="RepositoryItemBrarovoCompletion"/>.</summary>
    public class BrarovoCompletion : LookUpEdit
    {
        protected override RepositoryItem CreateRepositoryItem() => new RepositoryItemBrarovoCompletion();

        public new RepositoryItemBrarovoCompletion Properties => (RepositoryItemBrarovoCompletion)base.Properties;
    }

    /// <summary>The product search look-up of the order editor; its display filter event has the host's handler type.</summary>
    public class BrarovoRepositoryItemSearchLookUpEdit : RepositoryItemSearchLookUpEdit
    {
        private readonly Dictionary<UpdateDisplayFilterHandler, DisplayFilterEventHandler> filterHandlers =
            new Dictionary<UpdateDisplayFilterHandler, DisplayFilterEventHandler>();

        /// <summary>Lets the typed text be rewritten before the drop-down rows are matched with it.</summary>
        public new event UpdateDisplayFilterHandler UpdateDisplayFilter
        {
            add
            {
                DisplayFilterEventHandler handler = (s, e) => value(s, e);
                filterHandlers[value] = handler;
                base.UpdateDisplayFilter += handler;
            }
            remove
            {
                if (filterHandlers.TryGetValue(value, out var handler))
                {
                    base.UpdateDisplayFilter -= handler;
                    filterHandlers.Remove(value);
                }
            }
        }
    }

    /// <summary>The products a completion editor offers (not deleted); a caller narrows them with <see cref="AddHardFilter"/>.</summary>
    public class ProductCompletionModel : EntityCompletionDataModel<Product>
    {
        public ProductCompletionModel() : base(product => product.NameLocal, true)
        {
        }

        /// <summary>Keeps only the products the filter accepts; returns the model itself.</summary>
        public new ProductCompletionModel AddHardFilter(string description, Func<Product, bool> filter)
        {
            base.AddHardFilter(description, filter);
            return this;
        }
    }
}

namespace Brarovo.UI.Common.Controls.BrarovoLookUpEdit
{
    using DevExpress.XtraEditors;
    using DevExpress.XtraEditors.Repository;
    using Brarovo.UI.Common;

    /// <summary>The host's look-up editor: over its <c>DataSource</c>, or the entries of a completion data model.</summary>
    public class BrarovoLookUpEditControl : LookUpEdit
    {
        protected override RepositoryItem CreateRepositoryItem() => new RepositoryItemBrarovoCompletion();

        public new RepositoryItemBrarovoCompletion Properties => (RepositoryItemBrarovoCompletion)base.Properties;
    }
}
