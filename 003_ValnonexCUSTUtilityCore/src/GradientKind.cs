using System;
using System.ComponentModel;

namespace Valnonex.CUSTUtility.Core
{
    /// <summary>
    /// Linear-gradient-wave-type
    /// </summary>
    [Serializable]
    public enum GradientKind
    {
        /// <summary>
        /// Linear
        /// </summary>
        Linear,

        /// <summary>
        /// Square accelerated
        /// </summary>
        Square,

        /// <summary>
        /// Square root accelerated
        /// </summary>
        Root,

        /// <summary>
        /// Sinus-Square half period 
        /// </summary>
        [Description("Half Sinus²")]
        SinusSquareHalf,

        /// <summary>
        /// Semi-Sinus-Square half period 
        /// </summary>
        [Description("Half Semi-Sinus²")]
        SemiSinusSquareHalf,

        /// <summary>
        /// Sinus-Square
        /// </summary>
        [Description("Sinus²")]
        SinusSquare,
        /// <summary>
        /// Sinus
        /// </summary>
        [Description("Sinus")]
        Sinus
    }
}
