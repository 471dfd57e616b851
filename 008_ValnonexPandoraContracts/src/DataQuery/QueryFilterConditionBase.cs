/*
 * Abstract operator and property pair; QueryFilterCondition does not derive from it.
 */
namespace Valnonex.Pandora.Contracts.DataQuery
{
    public abstract class QueryFilterConditionBase
    {
        public QueryFilterOperator Operator { get; set; }
        public string Property { get; set; }
    }
}
