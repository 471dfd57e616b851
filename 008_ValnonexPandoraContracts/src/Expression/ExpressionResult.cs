/*
 * Returns an expression's display string under the expression's name.
 */
namespace Valnonex.Pandora.Contracts.Expression
{
    public class ExpressionResult
    {
        public string Name { get; set; }
        public string DisplayString { get; set; }

    }
}
