/*
 * One condition in a QueryFilterGroup: an operator on a property with string values, plus
 * expression and wildcard flags.
 */
using Newtonsoft.Json;

namespace Valnonex.Pandora.Contracts.DataQuery
{
    public class QueryFilterCondition
    {
        public QueryFilterOperator Operator { get; set; }
        public string Property { get; set; }
        
        public string[] Value { get; set; }
        public bool IsExpression { get; set; }
        public bool DenyWildcard { get; set; }
    }
}
