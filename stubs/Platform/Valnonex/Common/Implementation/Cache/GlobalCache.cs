// Stand-in for the application platform: the shared cache, in this process's memory.
using System.Collections.Concurrent;
using Valnonex.Contracts.Common.Caching;

namespace Valnonex.Common.Implementation.Cache
{
    public class GlobalCache : IGlobalCache
    {
        private readonly ConcurrentDictionary<string, object> _values = new ConcurrentDictionary<string, object>();

        public bool TryGet(string key, out object value) => _values.TryGetValue(key, out value);

        public void Set(string key, object value) => _values[key] = value;

        public void Remove(string key) => _values.TryRemove(key, out _);
    }
}
