/*
 * Asks for several expressions to be evaluated against one class name and type name.
 */
namespace Valnonex.Pandora.Contracts.Expression
{
    public class ExpressionRequest
    {
        public string ClassName { get; set; }
        public string TypeName { get; set; }
        public ExpressionInfo[] Expressions { get; set; }
    }
}
