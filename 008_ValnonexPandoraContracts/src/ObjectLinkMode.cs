namespace Valnonex.Pandora.Contracts
{
    /// <summary>
    /// Link modes for ObjectLinkInfo
    /// </summary>
    public enum ObjectLinkMode
    {
        /// <summary>
        /// Explicit values; do not renumber them.
        /// </summary>
        Ssp = 1,
        Agent = 2
    }
}
