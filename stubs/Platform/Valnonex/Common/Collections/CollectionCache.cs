// Stand-in for the application platform: the in-process cache behind ICacheProvider (entries expire after a lifetime, none: never).
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;

namespace Valnonex.Common.Collections
{
    public class CollectionCache<TKey, TValue> : ICollectionCache<TKey, TValue>
    {
        private readonly ConcurrentDictionary<TKey, (TValue Value, DateTime Expires)> _items = new ConcurrentDictionary<TKey, (TValue, DateTime)>();
        private readonly TimeSpan? _lifetime;

        public CollectionCache(TimeSpan? lifetime = null) { _lifetime = lifetime; }

        public Action<TKey, TValue> RemovedCallback { get; set; }

        private DateTime Expiry => _lifetime.HasValue ? DateTime.UtcNow + _lifetime.Value : DateTime.MaxValue;

        public TValue AddOrGetExisting(TKey key, Func<TValue> factory)
        {
            if (TryGetEntry(key, out var value)) return value;
            value = factory();
            _items[key] = (value, Expiry);
            return value;
        }

        public TValue AddOrGetExisting(TKey key, Func<TValue> factory, int lifetimeSeconds)
        {
            if (TryGetEntry(key, out var value)) return value;
            value = factory();
            _items[key] = (value, DateTime.UtcNow.AddSeconds(lifetimeSeconds));
            return value;
        }

        public void AddEntry(TKey key, TValue value) => _items[key] = (value, Expiry);

        public bool TryGetEntry(TKey key, out TValue value)
        {
            value = default(TValue);
            if (key == null || !_items.TryGetValue(key, out var item)) return false;
            if (item.Expires < DateTime.UtcNow) { RemoveEntry(key); return false; }
            value = item.Value;
            return true;
        }

        public bool TryGetCacheItem(TKey key, out TValue value) => TryGetEntry(key, out value);

        public void RemoveEntry(TKey key)
        {
            if (key != null && _items.TryRemove(key, out var item)) RemovedCallback?.Invoke(key, item.Value);
        }

        public void Clear()
        {
            foreach (var key in _items.Keys.ToList()) RemoveEntry(key);
        }

        public IEnumerable<TValue> Values => _items.Values.Where(i => i.Expires >= DateTime.UtcNow).Select(i => i.Value).ToList();

        public IEnumerator<string> GetEnumerator() => All.Select(e => e.Key).GetEnumerator();

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();

        public IEnumerable<KeyValuePair<string, TValue>> All => _items.Where(i => i.Value.Expires >= DateTime.UtcNow).Select(i => new KeyValuePair<string, TValue>(i.Key.ToString(), i.Value.Value)).ToList();

        public int Count => _items.Count;
    }
}
