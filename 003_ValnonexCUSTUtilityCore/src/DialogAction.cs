namespace Valnonex.CUSTUtility.Core
{
    /// <summary>
    /// Dialog action
    /// </summary>
    public enum DialogAction
    {
        /// <summary>
        /// Only two states, so callers treat anything not Create as Modify.
        /// </summary>
        Create,
        Modify
    }
}
