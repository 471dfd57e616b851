/*
 * Tree of filter conditions joined by one logical operator, with nested groups and filter
 * parameters.
 */
using System.Net.Mime;

namespace Valnonex.Pandora.Contracts.DataQuery
{
    public class QueryFilterGroup
    {
        public QueryFilterLogicalOperator LogicalOperator { get; set; }
        public QueryFilterCondition[] Conditions { get; set; }
        public QueryFilterParameter[] Parameters { get; set; }
        public QueryFilterGroup[] Groups { get; set; }

        /// <summary>
        /// Null and zero-length arrays count the same. Parameters are ignored, and an empty child
        /// group still makes this group non-empty.
        /// </summary>
        public bool IsEmpty =>
            (Conditions == null || Conditions.Length == 0) && (Groups == null || Groups.Length == 0);
    }
}
