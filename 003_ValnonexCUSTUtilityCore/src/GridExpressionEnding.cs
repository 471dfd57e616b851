namespace Valnonex.CUSTUtility.Core
{
    /// <summary>
    /// Grid loading type
    /// </summary>
    public enum GridExpressionEnding
    {
        /// <summary>
        /// Serialized expression is not split at AttributeValue boundaries
        /// </summary>
        Original,

        /// <summary>
        /// Serialized expression is split at AttributeValue boundaries
        /// </summary>
        Resolved
    }
}
