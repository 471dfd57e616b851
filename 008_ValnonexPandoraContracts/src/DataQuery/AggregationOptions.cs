/*
 * Describes one aggregation as a function name paired with the column it applies to. Both are
 * plain strings, and nothing here checks them.
 */
namespace Valnonex.Pandora.Contracts.DataQuery
{
    public class AggregationOptions
    {
        public AggregationOptions(string function, string column)
        {
            this.Function = function;
            this.Column = column;
        }
        public AggregationOptions()
        {

        }

        public string Function { get; set; }
        public string Column { get; set; } 
    }
}
