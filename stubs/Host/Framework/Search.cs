// Stand-in for the back-office host's text search over list rows (Brarovo.Framework.Common.Search): a search
// algorithm lists a row's searchable texts, a searcher splits the search string into words and a row matches
// when every word is found in one of its texts; SearchUtils prepares texts for searching.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Brarovo.Framework.Common.Search
{
    public static class SearchUtils
    {
        /// <summary>The text's digits only ("+7 (999) 12-3" gives "7999123"); empty for null.</summary>
        public static string LeaveOnlyDigits(string text) => new string((text ?? string.Empty).Where(char.IsDigit).ToArray());
    }

    /// <summary>A row a list's search box can filter.</summary>
    public interface ITextSearchSupportable
    {
        bool RowContainsText(string searchString);
    }

    /// <summary>How a search word is matched against a text.</summary>
    public enum PropertySearchMode
    {
        /// <summary>The text contains the word.</summary>
        Substring,
        /// <summary>The text is the word.</summary>
        Complete,
        /// <summary>The text contains the word, a leading "+" of either being ignored.</summary>
        FirstSymbolIgnorePlus,
    }

    /// <summary>The texts of a row that a search looks at; frozen once set up.</summary>
    public sealed class SearchAlgorithm<T>
    {
        private readonly List<KeyValuePair<Func<T, string>, PropertySearchMode>> properties = new List<KeyValuePair<Func<T, string>, PropertySearchMode>>();
        private bool frozen;

        public SearchAlgorithm<T> AddProperty(Func<T, string> property, PropertySearchMode mode = PropertySearchMode.Substring)
        {
            if (frozen)
                throw new InvalidOperationException("The search algorithm is frozen");
            properties.Add(new KeyValuePair<Func<T, string>, PropertySearchMode>(property, mode));
            return this;
        }

        public SearchAlgorithm<T> Freeze()
        {
            frozen = true;
            return this;
        }

        internal bool Matches(T row, string word) => properties.Any(p => Matches(Read(p.Key, row), word, p.Value));

        private static string Read(Func<T, string> property, T row)
        {
            try
            {
                return property(row);
            }
            catch (NullReferenceException)
            {
                return null;
            }
        }

        private static bool Matches(string text, string word, PropertySearchMode mode)
        {
            if (string.IsNullOrEmpty(text))
                return false;
            var compare = CultureInfo.CurrentCulture.CompareInfo;
            switch (mode)
            {
                case PropertySearchMode.Complete:
                    return compare.Compare(text, word, CompareOptions.IgnoreCase) == 0;
                case PropertySearchMode.FirstSymbolIgnorePlus:
                    return compare.IndexOf(text.TrimStart('+'), word.TrimStart('+'), CompareOptions.IgnoreCase) >= 0;
                default:
                    return compare.IndexOf(text, word, CompareOptions.IgnoreCase) >= 0;
            }
        }
    }

    /// <summary>Checks rows against a prepared search string: every word must be found in one of the row's texts.</summary>
    public sealed class Searcher<T>
    {
        private string[] words = new string[0];

        public void Prepare(SearchAlgorithm<T> algorithm, string searchString)
        {
            words = (searchString ?? string.Empty).Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
        }

        public bool Check(T row, SearchAlgorithm<T> algorithm) => words.All(word => algorithm.Matches(row, word));
    }
}
