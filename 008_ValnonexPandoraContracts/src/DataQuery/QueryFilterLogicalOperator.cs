namespace Valnonex.Pandora.Contracts.DataQuery
{
    /// <summary>
    /// Numbering starts at 1, so 0 is not an operator.
    /// </summary>
    public enum QueryFilterLogicalOperator
    {
        And = 1,
        Or = 2,
        // Members the business logic (part 007) uses.
        and = 1000,
    }
}
