namespace Valnonex.CUSTUtility.Core
{
    /// <summary>
    /// Grid layout kind
    /// </summary>
    public enum GridLayoutKind
    {
        /// <summary>
        /// Classical ExtJs style
        /// </summary>
        Legacy,

        /// <summary>
        /// New standard AppBuilder world
        /// </summary>
        Uux
    }
}
