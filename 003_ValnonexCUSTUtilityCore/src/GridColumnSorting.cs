using System.ComponentModel;

namespace Valnonex.CUSTUtility.Core
{
    /// <summary>
    /// Sorting direction
    /// </summary>
    public enum GridColumnSorting
    {
        /// <summary>
        /// None
        /// </summary>
        [Description("Not Sorted")]
        None,

        /// <summary>
        /// Ascending
        /// </summary>
        Ascending,

        /// <summary>
        /// Descending
        /// </summary>
        Descending,

        /// <summary>
        /// Disabled
        /// </summary>
        Disabled = 4
    }
}
