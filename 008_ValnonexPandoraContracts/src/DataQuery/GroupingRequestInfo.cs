/*
 * Extends DataRequestInfo with grouping, aggregation and sorting settings held as strings, plus a
 * TopGroups count. Nothing here parses or checks them.
 */
namespace Valnonex.Pandora.Contracts.DataQuery
{
    public class GroupingRequestInfo : DataRequestInfo
    {
        public string GroupByColumns { get; set; }
        public int TopGroups { get; set; }
        public string AggregationFunction { get; set; }
        public string AggregationColumnName { get; set; }
        public string UniqueByName { get; set; }
        public string SortingColumnName { get; set; }
    }
}
