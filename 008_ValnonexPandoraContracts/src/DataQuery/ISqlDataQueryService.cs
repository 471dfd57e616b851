/*
 * Declares SQL-backed data fetching from a query info, cache info and request info, and removal of
 * cache items per query id with a removal callback.
 */
using System;

namespace Valnonex.Pandora.Contracts.DataQuery
{
    public interface ISqlDataQueryService
    {
        DataQueryRequestResult GetSqlQueryDataInternal(DataQueryInfo dataQuery, DataQueryCacheInfo cacheInfo, DataQueryRequestInfo requestInfo);

        void RemoveCacheItems(Guid dataQueryId, Action<string> cachedDataQueryRemoved);
    }
}
