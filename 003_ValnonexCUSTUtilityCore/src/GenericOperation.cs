namespace Valnonex.CUSTUtility.Core
{
    /// <summary>
    /// Generic operation
    /// </summary>
    public enum GenericOperation
    {
        /// <summary>
        /// None
        /// </summary>
        None,

        /// <summary>
        /// Load
        /// </summary>
        Load,

        /// <summary>
        /// Create
        /// </summary>
        Create,

        /// <summary>
        /// Update
        /// </summary>
        Update,

        /// <summary>
        /// Conclude
        /// </summary>
        Conclude,

        /// <summary>
        /// Delete
        /// </summary>
        Delete
    }
}
