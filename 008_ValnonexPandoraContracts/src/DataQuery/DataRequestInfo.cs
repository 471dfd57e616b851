/*
 * Request fields reused by GroupingRequestInfo: optional view and type ids, filter strings, a
 * custom filter group and a search keyword.
 */
using System;

namespace Valnonex.Pandora.Contracts.DataQuery
{
    public class DataRequestInfo
    {
        public Guid? DatasetViewId { get; set; }
        public string[] Filters { get; set; }
        public QueryFilterGroup CustomFilters { get; set; }
        public string SearchKeyword { get; set; }
        public Guid? TypeId { get; set; }
    }
}
