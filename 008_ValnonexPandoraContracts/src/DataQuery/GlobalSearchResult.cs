/*
 * Result for one searched object: its search parameters plus untyped data, a count and query info.
 */
using System.Collections;

namespace Valnonex.Pandora.Contracts.DataQuery
{
    public class GlobalSearchResult : GlobalSearchParametersBase
    {
        public IEnumerable Data { get; set; }
        public int Count { get; set; }
        public DataQueryInfo DataQuery { get; set; }
    }
}
