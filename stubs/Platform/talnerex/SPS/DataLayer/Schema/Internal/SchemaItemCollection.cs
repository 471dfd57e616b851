// Stand-in for the application platform: a schema collection looked up by ID or by name.
using System;
using System.Collections;
using System.Collections.Generic;

namespace talnerex.SPS.DataLayer.Schema.Internal
{
    /// <summary>Items of the schema, found by ID or by name (names without case).</summary>
    public class SchemaItemCollection<T> : IEnumerable<T> where T : class
    {
        private readonly List<T> _items = new List<T>();
        private readonly Dictionary<Guid, T> _byId = new Dictionary<Guid, T>();
        private readonly Dictionary<string, T> _byName = new Dictionary<string, T>(StringComparer.OrdinalIgnoreCase);

        public void Add(Guid id, string name, T item)
        {
            _items.Add(item);
            if (id != Guid.Empty) _byId[id] = item;
            if (name != null) _byName[name] = item;
        }

        public int Count => _items.Count;

        public T this[Guid id] => _byId.TryGetValue(id, out T item) ? item : throw new KeyNotFoundException("Schema item not found: " + id);

        public T this[string name] => name != null && _byName.TryGetValue(name, out T item) ? item : throw new KeyNotFoundException("Schema item not found: " + name);

        public bool TryGetValue(Guid id, out T item) => _byId.TryGetValue(id, out item);

        public bool TryGetValue(string name, out T item)
        {
            item = null;
            return name != null && _byName.TryGetValue(name, out item);
        }

        public bool Contains(Guid id) => _byId.ContainsKey(id);

        public bool Contains(string name) => name != null && _byName.ContainsKey(name);

        /// <summary>The items that match.</summary>
        public IEnumerable<T> Filter(Func<T, bool> predicate) => System.Linq.Enumerable.ToList(System.Linq.Enumerable.Where(_items, predicate));

        public IEnumerator<T> GetEnumerator() => _items.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
