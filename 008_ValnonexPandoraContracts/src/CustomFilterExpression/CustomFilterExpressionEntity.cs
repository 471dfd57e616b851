/*
 * Pairs a data definition string with a filter expression string; no behaviour.
 */
namespace Valnonex.Pandora.Contracts.CustomFilterExpression
{
    public class CustomFilterExpressionEntity
    {
        public string DataDefinition { get; set; }
        public string FilterExpression { get; set; }
    }
}
