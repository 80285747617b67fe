// Stand-in for the PowerCollections library (Wintellect.PowerCollections), which the host ships:
// MultiDictionary, a dictionary of key -> collection of values.
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Wintellect.PowerCollections
{
    /// <summary>Each key holds a collection of values; keys enumerate in the order they were first added.</summary>
    public class MultiDictionary<TKey, TValue> : IEnumerable<KeyValuePair<TKey, ICollection<TValue>>>
    {
        private readonly bool allowDuplicateValues;
        private readonly List<KeyValuePair<TKey, ICollection<TValue>>> entries = new List<KeyValuePair<TKey, ICollection<TValue>>>();

        /// <param name="allowDuplicateValues">Whether a key may hold the same value twice.</param>
        public MultiDictionary(bool allowDuplicateValues)
        {
            this.allowDuplicateValues = allowDuplicateValues;
        }

        /// <summary>Adds the values to the key's collection.</summary>
        public void Add(KeyValuePair<TKey, ICollection<TValue>> item)
        {
            var entry = entries.FirstOrDefault(e => EqualityComparer<TKey>.Default.Equals(e.Key, item.Key));
            if (entry.Value == null)
            {
                entry = new KeyValuePair<TKey, ICollection<TValue>>(item.Key, new List<TValue>());
                entries.Add(entry);
            }
            foreach (var value in item.Value)
                if (allowDuplicateValues || !entry.Value.Contains(value))
                    entry.Value.Add(value);
        }

        public IEnumerator<KeyValuePair<TKey, ICollection<TValue>>> GetEnumerator() => entries.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
