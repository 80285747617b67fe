// Stand-in for the back-office host's completion data model (Brarovo.UI.Common.EntityCompletionDataModel):
// the entities a completion editor offers (the not deleted ones of the type, through the hard filters),
// their display text, the extra popup columns and an optional "none" entry text. CompletionDataModel is what
// a completion editor (RepositoryItemBrarovoCompletion.DataModel) reads it through.
using System;
using System.Collections.Generic;
using System.Linq;
using Brarovo.Framework.Data;

namespace Brarovo.UI.Common
{
    /// <summary>A completion editor's data: its entries, their text, its popup columns and its "none" entry.</summary>
    public abstract class CompletionDataModel
    {
        internal abstract string CustomText { get; }

        internal abstract IReadOnlyList<CompletionColumn> PopupColumns { get; }

        internal abstract IEnumerable<object> GetEntries();

        internal abstract string GetEntryText(object item);
    }

    public class EntityCompletionDataModel<T> : CompletionDataModel where T : class
    {
        private readonly Func<T, string> displayText;
        private readonly bool sortByText;
        private readonly List<KeyValuePair<string, Func<T, bool>>> hardFilters = new List<KeyValuePair<string, Func<T, bool>>>();
        private readonly List<CompletionColumn> columns = new List<CompletionColumn>();

        public EntityCompletionDataModel() : this(item => item.ToString(), false)
        {
        }

        /// <param name="displayText">The text an entity is shown and searched by.</param>
        /// <param name="sortByText">Whether the entities are offered in the order of that text.</param>
        public EntityCompletionDataModel(Func<T, string> displayText, bool sortByText)
        {
            this.displayText = displayText;
            this.sortByText = sortByText;
        }

        /// <summary>The text of the entry that stands for "none", or null when there is none.</summary>
        internal string CustomString { get; private set; }

        internal IReadOnlyList<CompletionColumn> Columns => columns;

        /// <summary>The entities offered: the not deleted ones that pass every hard filter.</summary>
        internal IList<T> GetItems()
        {
            var items = EntityManager.INSTANCE.GetAllNotDeleted<T>().Where(item => hardFilters.All(f => f.Value(item)));
            return (sortByText ? items.OrderBy(GetDisplayText, StringComparer.CurrentCultureIgnoreCase) : items).ToList();
        }

        internal string GetDisplayText(T item) => item == null ? CustomString : displayText(item);

        internal override string CustomText => CustomString;

        internal override IReadOnlyList<CompletionColumn> PopupColumns => columns;

        internal override IEnumerable<object> GetEntries() => GetItems();

        internal override string GetEntryText(object item) => GetDisplayText(item as T);

        /// <summary>Adds a filter the user cannot switch off; description says what it keeps.</summary>
        protected void AddHardFilter(string description, Func<T, bool> filter) =>
            hardFilters.Add(new KeyValuePair<string, Func<T, bool>>(description, filter));

        /// <summary>Adds a popup column showing value(entity).</summary>
        protected void AddColumn(string fieldName, string caption, Func<T, string> value) =>
            columns.Add(new CompletionColumn(fieldName, caption, item => value((T)item)));

        /// <summary>Offers an entry with this text that stands for "none".</summary>
        protected void InitCustomString(string text) => CustomString = text;
    }

    /// <summary>A popup column of a completion editor.</summary>
    internal sealed class CompletionColumn
    {
        public CompletionColumn(string fieldName, string caption, Func<object, string> value)
        {
            FieldName = fieldName;
            Caption = caption;
            Value = value;
        }

        public string FieldName { get; }

        public string Caption { get; }

        public Func<object, string> Value { get; }
    }
}
