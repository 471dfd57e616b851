namespace Valnonex.CUSTUtility.Core
{
    /// <summary>
    /// ASQL node kind
    /// </summary>
    public enum AsqlRequestNodeKind
    {
        /// <summary>
        /// Attribute
        /// </summary>
        Attribute,

        /// <summary>
        /// Type
        /// </summary>
        Type
    }
}
