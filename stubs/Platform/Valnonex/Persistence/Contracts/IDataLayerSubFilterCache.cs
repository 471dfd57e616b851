// Stand-in for the application platform: the named sub-filters (ASQL conditions) requests refer to by id.
using System;

namespace Valnonex.Persistence.Contracts
{
    public interface IDataLayerSubFilterCache
    {
        /// <summary>Registers (or replaces) the condition under the id.</summary>
        void AddCacheItem(Guid id, string filterExpression);

        bool TryGetCacheItem(Guid id, out string filterExpression);
    }
}
