// Stand-in for the application platform: the sub-filters of this process, in memory.
using System;
using System.Collections.Concurrent;

namespace Valnonex.Persistence.Contracts
{
    public class DataLayerSubFilterCache : IDataLayerSubFilterCache
    {
        private readonly ConcurrentDictionary<Guid, string> _filters = new ConcurrentDictionary<Guid, string>();

        public void AddCacheItem(Guid id, string filterExpression) => _filters[id] = filterExpression;

        public bool TryGetCacheItem(Guid id, out string filterExpression) => _filters.TryGetValue(id, out filterExpression);
    }
}
