namespace Valnonex.CUSTUtility.Core
{
    /// <summary>
    /// Text alignment
    /// </summary>
    public enum GridColumnAlign
    {
        /// <summary>
        /// Left
        /// </summary>
        Left,

        /// <summary>
        /// Center
        /// </summary>
        Center,

        /// <summary>
        /// Right
        /// </summary>
        Right
    }
}
