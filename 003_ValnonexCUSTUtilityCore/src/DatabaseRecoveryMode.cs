/*
 * Lists database recovery modes. Unknown is zero, so it is the enum's default value.
 */
using System.ComponentModel;

namespace Valnonex.CUSTUtility.Core
{
    /// <summary>
    /// DB recovery mode
    /// </summary>
    public enum DatabaseRecoveryMode
    {
        Unknown = 0,
        Simple = 1,
        [Description("Bulk-Logged")]
        BulkLogged = 2,
        Full = 3
    }
}
