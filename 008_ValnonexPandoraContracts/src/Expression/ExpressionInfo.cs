/*
 * Names one expression to evaluate, together with the key-value pairs supplied as its values.
 */
using System.Collections.Generic;

namespace Valnonex.Pandora.Contracts.Expression
{
    public class ExpressionInfo
    {
        public string Name { get; set; }
        public string Expression { get; set; }
        public KeyValuePair<string, object>[] Values { get; set; }
    }
}
