/*
 * Stores a colour as four double channels, normally in the 0 to 1 range. It converts implicitly to
 * and from System.Drawing.Color and ColorF, whose channels are scaled by 255, and from a single
 * grey level. ToCmyk and ToHsv derive other colour models from R, G and B only.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Runtime.InteropServices;

namespace Valnonex.CUSTUtility.Core
{
    /// <summary>
    /// Explicit layout fixes B, G, R and A at byte offsets 0, 8, 16 and 24, giving a 32-byte
    /// struct.
    /// </summary>
    [Serializable]
    [StructLayout(LayoutKind.Explicit, Pack = 1)]
    public struct Pigment
    {
        [FieldOffset(0)]
        [Description("Blue")]
        [DefaultValue(0d)]
        public double B;

        [FieldOffset(8)]
        [Description("Green")]
        [DefaultValue(0d)]
        public double G;

        [FieldOffset(16)]
        [Description("Red")]
        [DefaultValue(0d)]
        public double R;

        [FieldOffset(24)]
        [Description("Alpha")]
        [DefaultValue(1d)]
        public double A;

        public Pigment(double r, double g, double b, double a = 1)
        {
            R = r;
            G = g;
            B = b;
            A = a;
        }

        public static implicit operator Pigment(double c)
        {
            return new Pigment(c, c, c, 1);
        }

        public static implicit operator Pigment(Color c)
        {
            return new Pigment(c.R / 255.0, c.G / 255.0, c.B / 255.0, c.A / 255.0);
        }

        public static implicit operator Pigment(ColorF c)
        {
            return new Pigment(c.R / 255.0, c.G / 255.0, c.B / 255.0, c.A / 255.0);
        }

        /// <summary>
        /// Math.Round rounds halves to even, so a channel of 0.5 becomes 127.5 and then 128.
        /// Channels outside 0 to 1 give values outside 0 to 255, for which FromArgb throws.
        /// </summary>
        public static implicit operator Color(Pigment c)
        {
            return Color.FromArgb(
                (int)Math.Round(c.A * 255.0),
                (int)Math.Round(c.R * 255.0), (int)Math.Round(c.G * 255.0), (int)Math.Round(c.B * 255.0));
        }

        public static implicit operator ColorF(Pigment c)
        {
            return new ColorF(
                Convert.ToSingle(c.R * 255.0), Convert.ToSingle(c.G * 255.0), Convert.ToSingle(c.B * 255.0),
                Convert.ToSingle(c.A * 255.0));
        }

        /// <summary>
        /// K is 1 minus the largest channel d, and C, M and Y are divided by d. For black, d is 0,
        /// and the early return avoids that division. Example: R 1, G 0.5, B 0 gives C 0, M 0.5, Y
        /// 1, K 0.
        /// </summary>
        public float[] ToCmyk()
        {
            var k = new[] { 1 - R, 1 - G, 1 - B }.Min();
            var d = 1 - k;
            if (Math.Abs(d) < double.Epsilon) return new[] { 0f, 0f, 0f, Convert.ToSingle(k) };
            return new[]
                {
                    Convert.ToSingle((d - R) / d),
                    Convert.ToSingle((d - G) / d),
                    Convert.ToSingle((d - B) / d),
                    Convert.ToSingle(k)
                };
        }

        /// <summary>
        /// Returns hue in degrees, then saturation and value. The hue sector depends on which
        /// channel is the minimum. Example: for R 1, G 0, B 0, B is the minimum, so r is 1, t is 1
        /// and the hue is 0, with saturation 1 and value 1. When all channels are equal, hue and
        /// saturation are 0, which also avoids dividing by a zero max.
        /// </summary>
        public float[] ToHsv()
        {
            var min = new[] { R, G, B }.Min();
            var max = new[] { R, G, B }.Max();
            if (Math.Abs(min - max) < double.Epsilon) return new[] { 0f, 0f, Convert.ToSingle(min) };

            var r = Convert.ToSingle(Math.Abs(R - min) < double.Epsilon
                ? G - B
                : Math.Abs(B - min) < double.Epsilon
                    ? (R - G)
                    : (B - R));
            var t = Math.Abs(R - min) < double.Epsilon ? 3 : Math.Abs(B - min) < double.Epsilon ? 1 : 5;

            return new[]
                {
                    Convert.ToSingle(60 * (t - r / (max - min))), Convert.ToSingle((max - min) / max),
                    Convert.ToSingle(max)
                };
        }
    }
}
