using System;
using System.Diagnostics.CodeAnalysis;

namespace Valnonex.CUSTUtility.Core
{
    /// <summary>
    /// Represents math utilities class with decimal precision functions and constants.
    /// </summary>
    public static class MathUtils
    {
        #region Constants ...

        /// <summary>
        /// Kaprekar's constant, which repeated sort-and-subtract of four digits reaches.
        /// </summary>
        public const int Kaprekar = 6174;

        [Obsolete("Please use constant Causality.")]
        public static decimal LightSpeed => 299792458;

        #endregion

        #region Simple math ...

        public static decimal Abs(decimal value) => value < 0 ? -value : value;

        public static decimal Sqrt(decimal value)
        {
            if (value < 0) throw new ArgumentOutOfRangeException(nameof(value), "Parameter 'value' cannot be negative.");
            // The convergence tolerance is 1e-25, near the smallest step a decimal can hold.
            decimal h = new decimal(1, 0, 0, false, 25);
            // Starting with g = value and g1 = 1 brackets the root, because value/g lies on the
            // other side of it.
            decimal g = value, g1 = decimal.One, d = decimal.MaxValue;
            // Babylonian iteration: g averages the bracket and g1 = value / g; for 4 the steps run
            // 2.5, 2.05, and so on down to 2. A value of 0 makes value / g tend to 0 and converge
            // as well.
            while (Abs(g - g1) > h && Abs(g - g1) < d)
            {
                d = Abs(g - g1);
                g = (g + g1) / new decimal(2);
                g1 = value / g;
            }

            return g;
        }

        #endregion

        #region Physics ...

        /// <summary>
        /// Gets the one-dimensional Lorentz gamma factor which must be recalculated for each velocity value (possibly dividing time and length t and x to t' and x' respectively.)
        /// </summary>
        /// <param name="velocity">The velocity.</param>
        /// <returns>Decimal number as the result of Lorentz's transformation to the velocity balance.</returns>
        public static decimal LorentzGamma(decimal velocity)
        {
            if (velocity < 0 || velocity > Causality) throw new ArgumentOutOfRangeException(nameof(velocity), "Parameter 'velocity' cannot exceed Causality or be negative.");
            // The exact boundary velocity == Causality makes the root zero, so 1 / 0 throws
            // DivideByZeroException.
            return 1 / Sqrt(1 - velocity * velocity / CausalitySquare);
        }

        #endregion

        #region Decimals ...

        /// <summary>
        /// Represents pi - the ratio of the circumference of a circle to its diameter.
        /// </summary>
        /// <remarks>https://en.wikipedia.org/wiki/Pi </remarks>
        [SuppressMessage("Style", "IDE1006:Naming Styles", Justification = "Exact constant with non-capitalized naming")]
        public const decimal Pi = 3.1415926535897932384626433833M;

        /// <summary>
        /// Represents tau (the circle constant) - the ratio of the circumference of a circle to its radius.
        /// </summary>
        /// <remarks>https://en.wikipedia.org/wiki/Turn_(geometry)</remarks>
        [SuppressMessage("Style", "IDE1006:Naming Styles", Justification = "Exact constant with non-capitalized naming")]
        public const decimal Tau = 6.2831853071795864769252867666M;

        /// <summary>
        /// Represents Euler's number (Napier's constant) - the base of natural logarithms (Euler's function) and base of hyperbolic functions (hyperbolic sine, hyperbolic cosine, hyperbolic tangent).
        /// </summary>
        /// <remarks>https://en.wikipedia.org/wiki/E_(mathematical_constant)</remarks>
        [SuppressMessage("Style", "IDE1006:Naming Styles", Justification = "Exact constant with non-capitalized naming")]
        public const decimal Euler = 2.7182818284590452353602874714M;

        /// <summary>
        /// Represents Phi (golden ratio) constant - used in growing series and in architecturing.
        /// </summary>
        /// <remarks>
        /// https://en.wikipedia.org/wiki/Golden_ratio
        /// https://en.wikipedia.org/wiki/Golden_angle
        /// </remarks>
        [SuppressMessage("Style", "IDE1006:Naming Styles", Justification = "Exact constant with non-capitalized naming")]
        public const decimal Phi = 1.6180339887498948482045868344M;

        /// <summary>
        /// Represents the kappa constant 4 * (sqrt(2) - 1) / 3 which is used to approximate circle arcs with cubic Bezier curves.
        /// </summary>
        [SuppressMessage("Style", "IDE1006:Naming Styles", Justification = "Exact constant with non-capitalized naming")]
        public const decimal Kappa = 0.5522847498307933984022516323M;

        /// <summary>
        /// Represents Planck's constant rounded to the precision of a decimal (zero).
        /// </summary>
        /// <remarks>https://en.wikipedia.org/wiki/Planck%27s_constant</remarks>
        [SuppressMessage("Style", "IDE1006:Naming Styles", Justification = "Exact constant with non-capitalized naming")]
        public const decimal Planck = 0.0000000000000000000000000000M;

        /// <summary>
        /// Represents the maximum causality (light speed) constant.
        /// </summary>
        [SuppressMessage("Style", "IDE1006:Naming Styles", Justification = "Exact constant with non-capitalized naming")]
        public const decimal Causality = 299792458M;

        /// <summary>
        /// Represents the maximum causality (light speed) constant squared.
        /// </summary>
        [SuppressMessage("Style", "IDE1006:Naming Styles", Justification = "Exact constant with non-capitalized naming")]
        public const decimal CausalitySquare = 89875517873681764M;

        #endregion
    }
}
