// Stand-in for the application platform: a named parameter of a where expression.
using talnerex.SPS.DataLayer.Schema;

namespace Valnonex.Persistence.Contracts
{
    public class FilterExpressionParameter
    {
        public string Name { get; set; }
        public AttributeType Type { get; set; }
        public object Value { get; set; }
    }
}
