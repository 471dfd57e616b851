/*
 * Represents one group in a grouped result: its column, value, display text and count. Nested
 * SubGroups form a tree for multi-level grouping.
 */
namespace Valnonex.Pandora.Contracts.DataQuery
{
    public class DataQueryGroupResult
    {
        public double Count { get; set; }
        public string Column { get; set; }
        public object Value { get; set; }
        public string DisplayString { get; set; }
        public DataQueryGroupResult[] SubGroups { get; set; }
    }

}
