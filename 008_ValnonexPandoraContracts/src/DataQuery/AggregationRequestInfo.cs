/*
 * Extends a data request with the aggregations to compute and a column to group the results by.
 */
namespace Valnonex.Pandora.Contracts.DataQuery
{
    public class AggregationRequestInfo : DataRequestInfo
    {
        public AggregationOptions[] Aggregations { get; set; }
        public string GroupByColumn { get; set; }

    }
}
