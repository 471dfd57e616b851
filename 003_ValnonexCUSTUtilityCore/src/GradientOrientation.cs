using System;

namespace Valnonex.CUSTUtility.Core
{
    /// <summary>
    /// Gradient orientation 
    /// </summary>
    [Serializable]
    public enum GradientOrientation
    {
        /// <summary>
        /// Horizontal
        /// </summary>
        Horizontal,

        /// <summary>
        /// Vertical
        /// </summary>
        Vertical,
    }
}
