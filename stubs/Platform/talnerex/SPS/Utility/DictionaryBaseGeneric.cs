// Stand-in for the application platform: a keyed collection that enumerates its items.
using System.Collections;
using System.Collections.Generic;

namespace talnerex.SPS.Utility
{
    public class DictionaryBaseGeneric<TKey, TItem> : IEnumerable<TItem>
    {
        private readonly Dictionary<TKey, TItem> _items = new Dictionary<TKey, TItem>();

        public TItem this[TKey key]
        {
            get => _items[key];
            set => _items[key] = value;
        }

        public int Count => _items.Count;

        public bool ContainsKey(TKey key) => _items.ContainsKey(key);

        public IEnumerator<TItem> GetEnumerator() => _items.Values.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
