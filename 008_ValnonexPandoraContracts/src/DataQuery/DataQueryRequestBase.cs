/*
 * Base request with search text and comma-separated filter ids. Unlike DataQueryRequest, empty
 * parts are kept, so "g1,,g2" throws.
 */
using System;
using System.Linq;

namespace Valnonex.Pandora.Contracts.DataQuery
{
    public abstract class DataQueryRequestBase
    {
        public string search { get; set; }
        public string filters { get; set; }

        public Guid[] GetFilters()
        {
            return string.IsNullOrEmpty(filters) ? new Guid[0] : filters.Split(',').Select(s => new Guid(s)).ToArray();
        }
    }
}
