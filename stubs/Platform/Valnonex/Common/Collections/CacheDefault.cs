// Stand-in for the application platform: the process-wide default cache (a memory cache without expiry).
using System.Collections.Concurrent;

namespace Valnonex.Common.Collections
{
    public sealed class CacheDefault
    {
        private readonly ConcurrentDictionary<string, object> _items = new ConcurrentDictionary<string, object>();

        public static CacheDefault Instance { get; } = new CacheDefault();

        /// <summary>The cached value, or null.</summary>
        public object this[string key] => _items.TryGetValue(key, out object value) ? value : null;

        /// <summary>Adds the value unless the key is cached; returns the value cached before, or null.</summary>
        public object AddOrGetExisting(string key, object value)
        {
            object stored = _items.GetOrAdd(key, value);
            return ReferenceEquals(stored, value) ? null : stored;
        }

        public void Remove(string key) => _items.TryRemove(key, out _);
    }
}
