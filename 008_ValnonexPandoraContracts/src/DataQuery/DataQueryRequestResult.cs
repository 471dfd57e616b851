/*
 * One query result: the rows as a DataTable, cache info and a total count.
 */
using System.Data;

namespace Valnonex.Pandora.Contracts.DataQuery
{
    public class DataQueryRequestResult
    {
        public DataQueryCacheInfo CacheInfo { get; set; }

        public DataTable Data { get; set; }

        public int TotalCount { get; set; }
    }
}
