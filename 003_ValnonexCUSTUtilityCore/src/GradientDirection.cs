using System;

namespace Valnonex.CUSTUtility.Core
{
    /// <summary>
    /// Gradient direction 
    /// </summary>
    [Serializable]
    public enum GradientDirection
    {
        /// <summary>
        /// Horizontal - Vertical
        /// </summary>
        Linear,

        /// <summary>
        /// Diagonal left-to-right - Diagonal right-to-left
        /// </summary>
        Diagonal,

        /// <summary>
        /// Top-to-bottom - Bottom-to-Top
        /// </summary>
        Perpendicular,

        /// <summary>
        /// Center-to-edge
        /// </summary>
        Radial,
    }
}
