using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Linq;

namespace Valnonex.CUSTUtility.Core
{
    public static class ColorUtils
    {
        /// <summary>
        /// Parses up to 4 strings into a single color.
        /// </summary>
        /// <param name="values">The values, using either: "RRGGBB" (e.g. "D00D87") or "AA RR GG BB".</param>
        /// <returns>The <see cref="Color"/>.</returns>
        public static Color Strings2Color(IEnumerable<string> values)
        {
            return Strings2Color(false, values.ToArray());
        }

        /// <summary>
        /// Parses up to 4 strings into a single color.
        /// </summary>
        /// <param name="bgr">if set to <c>true</c> it represent a BGR value.</param>
        /// <param name="values">The values, using either: "RRGGBB" (e.g. "D00D87") or "AA RR GG BB".</param>
        /// <returns>
        /// The <see cref="Color" />.
        /// </returns>
        public static Color Strings2Color(bool bgr, IEnumerable<string> values)
        {
            return Strings2Color(bgr, values.ToArray());
        }

        /// <summary>
        /// Parses up to 4 strings into a single color.
        /// </summary>
        /// <param name="values">The values, using either: "RRGGBB" (e.g. "D00D87") or "AA RR GG BB".</param>
        /// <returns>The <see cref="Color"/>.</returns>
        public static Color Strings2Color(params string[] values)
        {
            return Strings2Color(false, values);
        }

        /// <summary>
        /// Parses up to 4 strings into a single color.
        /// </summary>
        /// <param name="bgr">if set to <c>true</c> it represent a BGR value.</param>
        /// <param name="values">The values, using either: "RRGGBB" (e.g. "D00D87") or "AA RR GG BB".</param>
        /// <returns>
        /// The <see cref="Color" />.
        /// </returns>
        public static Color Strings2Color(bool bgr, params string[] values)
        {
            // Each value may be "#rgb", "$rgb" or "0x" hex (three digits are doubled, "#abc"
            // becomes "aabbcc") or plain decimal. Only the first four values are parsed, an empty
            // string throws on its first character, and with no values or more than four the
            // switch matches nothing and the empty Color is returned.
            Color result = new Color();
            int[] arr = new int[4];
            for (int i = values.Length > 4 ? 4 : values.Length, j = 0; j < i; j++)
            {
                if (values[j][0] == '#' || values[j][0] == '$')
                {
                    string s = values[j].Substring(1);
                    if (s.Length == 3)
                        s = s[0].ToString() + s[0] + s[1] + s[1] + s[2] + s[2];
                    arr[j] = int.Parse(s, NumberStyles.HexNumber);
                }
                else if (values[j].StartsWith("0x"))
                {
                    string s = values[j].Substring(2);
                    if (s.Length == 3)
                        s = s[0].ToString() + s[0] + s[1] + s[1] + s[2] + s[2];
                    arr[j] = int.Parse(s, NumberStyles.HexNumber);
                }
                else
                {
                    arr[j] = int.Parse(values[j], NumberStyles.Integer);
                }
            }
            switch (values.Length)
            {
                // A single packed value: alpha is dropped and the result is opaque; bgr swaps red
                // and blue, so 0x0000FF gives blue normally and red with bgr.
                case 1:
                    {
                        Color c = Color.FromArgb(arr[0]);
                        result = bgr ? Color.FromArgb(c.B, c.G, c.R) : Color.FromArgb(c.R, c.G, c.B);
                        break;
                    }
                // Packed colour plus a separate alpha in the second value; alpha above 255 makes
                // FromArgb throw.
                case 2:
                    {
                        Color c = Color.FromArgb(arr[0]);
                        result = bgr ? Color.FromArgb(arr[1], c.B, c.G, c.R) : Color.FromArgb(arr[1], c.R, c.G, c.B);
                        break;
                    }
                // Three separate channels, red, green, blue in order, or blue, green, red with
                // bgr.
                case 3:
                    result = bgr ? Color.FromArgb(arr[2], arr[1], arr[0]) : Color.FromArgb(arr[0], arr[1], arr[2]);
                    break;
                // Four channels take alpha from the last value, not the first: "R G B A", or "B G
                // R A" with bgr.
                case 4:
                    result = bgr ? Color.FromArgb(arr[3], arr[2], arr[1], arr[0]) : Color.FromArgb(arr[3], arr[0], arr[1], arr[2]);
                    break;
            }
            return result;
        }

        /// <summary>
        /// Takes bits 8 to 23 of the packed colour, i.e. green as the high byte and blue as the low
        /// byte; 0x00123456 gives 0x1234.
        /// </summary>
        public static int HeightFromColor(Color color)
        {
            return (color.ToArgb() >> 8) & 0xFFFF;
        }

        public static int HeightFromColor(int color)
        {
            return (color >> 8) & 0xFFFF;
        }

        /// <summary>
        /// Inverse of HeightFromColor: the low two bytes of height become green and blue and index
        /// becomes red; higher bytes of height are lost. BitConverter order assumes a little-endian
        /// platform.
        /// </summary>
        public static Color HeightToColor(byte index, int height)
        {
            byte[] bytes = BitConverter.GetBytes(height);
            return Color.FromArgb(bytes[1], bytes[0], index);
        }

        /// <summary>
        /// Averages each channel, alpha included, rounding half to even; with no colours a mid grey
        /// is returned. Mixing black and white gives 128 per channel.
        /// </summary>
        public static Color Mix(params Color[] colors)
        {
            int count = colors.Length;
            if (count == 0) return Color.FromArgb(128, 128, 128);
            var argb = new double[4] { 0, 0, 0, 0 };
            foreach (Color color in colors)
            {
                    argb[0] += color.A;
                    argb[1] += color.R;
                    argb[2] += color.G;
                    argb[3] += color.B;
            }
            return Color.FromArgb((int)Math.Round(argb[0] / count), (int)Math.Round(argb[1] / count), (int)Math.Round(argb[2] / count), (int)Math.Round(argb[3] / count));
        }

        /// <summary>
        /// Linear blend clamped to the ends: gradient 0.25 from 0 to 200 gives 50.
        /// </summary>
        public static Color Mix(Color color1, Color color2, double gradient)
        {
            if (gradient <= 0) return color1;
            if (gradient >= 1) return color2;
            return Color.FromArgb((int)Math.Round(color1.A + gradient * (color2.A - color1.A)), (int)Math.Round(color1.R + gradient * (color2.R - color1.R)), (int)Math.Round(color1.G + gradient * (color2.G - color1.G)), (int)Math.Round(color1.B + gradient * (color2.B - color1.B)));
        }
    }
}
