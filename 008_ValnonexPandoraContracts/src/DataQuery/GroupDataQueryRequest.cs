/*
 * DataQueryRequest plus a ByColumns string that this class stores but never parses.
 */
namespace Valnonex.Pandora.Contracts.DataQuery
{
    public class GroupDataQueryRequest : DataQueryRequest
    {
        public string ByColumns { get; set; }
    }
}
