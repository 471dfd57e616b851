using System;
using System.ComponentModel;

namespace Valnonex.CUSTUtility.Core
{
    /// <summary>
    /// Common enumeration-type
    /// </summary>
    public interface IEnumerationBase : IComparable
    {
        /// <summary>
        /// Name (business unique)
        /// </summary>
        string Name { get; }

        /// <summary>
        /// Display name
        /// </summary>
        string DisplayName { get; }

        /// <summary>
        /// If obsolete
        /// </summary>
        bool Obsolete { get; }
    }
}
