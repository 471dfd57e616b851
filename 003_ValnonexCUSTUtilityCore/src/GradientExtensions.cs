/*
 * Paints a colour gradient into a rectangle of a 24- or 32-bit Bitmap, pixel by pixel, through
 * UnsafeBitmap between LockBitmap and UnlockBitmap. For each pixel a position d comes from the
 * chosen direction. It is remapped through the offset window, shaped per channel by GetGradient
 * and used to blend the start colour toward the end colour. Random noise is then added and each
 * channel is clamped to 0..255. The overloads only fill in defaults: Rectangle bounds become
 * inclusive edges, and the short forms use a linear curve for every channel.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Linq;
using Valnonex.CUSTUtility.Core;

namespace Valnonex.CUSTUtility.Core
{
    public static class GradientExtensions
    {
        public static Bitmap PlaceGradient(this Bitmap bmp, Rectangle rect, Color start, Color end, double random, GradientOrientation orientation, GradientDirection direction, double offsetStart = 0.0, double offsetEnd = 1.0)
        {
            // Rectangle.Right and Bottom lie one past the last pixel, hence the - 1 to get the
            // inclusive edges the core overload takes.
            return bmp.PlaceGradient(rect.Left, rect.Top, rect.Right - 1, rect.Bottom - 1, start, end, random, orientation, direction, GradientKind.Linear, GradientKind.Linear, GradientKind.Linear, GradientKind.Linear, offsetStart, offsetEnd);
        }
        public static Bitmap PlaceGradient(this Bitmap bmp, int left, int top, int right, int bottom, Color start, Color end, double random, GradientOrientation orientation, GradientDirection direction, double offsetStart = 0.0, double offsetEnd = 1.0)
        {
            return bmp.PlaceGradient(left, top, right, bottom, start, end, random, orientation, direction, GradientKind.Linear, GradientKind.Linear, GradientKind.Linear, GradientKind.Linear, offsetStart, offsetEnd);
        }


        public static Bitmap PlaceGradient(this Bitmap bmp, Rectangle rect, Color start, Color end, double random, GradientOrientation orientation, GradientDirection direction, GradientKind redGradient, GradientKind greenGradient, GradientKind blueGradient, GradientKind alphaGradient, double offsetStart = 0.0, double offsetEnd = 1.0)
        {
            return bmp.PlaceGradient(rect.Left, rect.Top, rect.Right - 1, rect.Bottom - 1, start, end, random, orientation, direction, redGradient, greenGradient, blueGradient, alphaGradient, offsetStart, offsetEnd);
        }

        /// <summary>
        /// Draws in place and returns the Bitmap held by the UnsafeBitmap wrapper. right and bottom
        /// are inclusive, so left 0 and right 9 cover 10 columns. random is the full width of the
        /// noise band: a value of 20 adds a number in [-10, 10) to each channel independently.
        /// </summary>
        public static Bitmap PlaceGradient(this Bitmap bmp, int left, int top, int right, int bottom, Color start, Color end, double random, GradientOrientation orientation, GradientDirection direction, GradientKind redGradient, GradientKind greenGradient, GradientKind blueGradient, GradientKind alphaGradient, double offsetStart = 0.0, double offsetEnd = 1.0)
        {
            if (!bmp.PixelFormat.In(PixelFormat.Format24bppRgb, PixelFormat.Format32bppRgb, PixelFormat.Format32bppArgb))
                throw new FormatException("UnsafeBitmap only supports 24 and 32 bit images.");

            // Only Format32bppArgb gets the computed alpha. The other two formats are written with
            // HeightmapPixel24, which carries no alpha.
            bool alpha = bmp.PixelFormat == PixelFormat.Format32bppArgb;

            var startF = new ColorF(start);
            var endF = new ColorF(end);
            // diffF holds end minus start per channel, so each channel below is start + curve(d) *
            // diff.
            var diffF = new ColorF(endF.R - startF.R, endF.G - startF.G, endF.B - startF.B, endF.A - startF.A);

            double randomMax = random;
            double randomMaxHalf = randomMax / 2;

            var width = right - left + 1;
            var height = bottom - top + 1;

            var offsetDiff = offsetEnd - offsetStart;

            var w1 = width - 1;
            var h1 = height - 1;
            double maxSize = Math.Max(w1, h1);
            var maxSizeHalf = maxSize / 2.0;

            // radialSizeX and radialSizeY stretch the shorter side to match the longer one, so the
            // radial gradient fills the rectangle as an ellipse. For example, with w1 = 100 and h1
            // = 50, radialSizeY is 2, and both axes span -1..1.
            var radialSizeX = maxSize / w1;
            var radialSizeY = maxSize / h1;

            double size2Sum = w1 * w1 + h1 * h1;

            // The seed comes from the current minute, second and millisecond, so the noise pattern
            // changes with the time of the call.
            var r = new Random(DateTime.Now.Minute + DateTime.Now.Second + DateTime.Now.Millisecond);

            var unsafeBitmap = new UnsafeBitmap(bmp);
            unsafeBitmap.LockBitmap();
            // Here y runs across the columns (width) and x down the rows (height); the pixel
            // written is (left + y, top + x).
            for (int y = 0; y < width; y++)
            {
                for (int x = 0; x < height; x++)
                {
                    double d;
                    switch (direction)
                    {
                        case GradientDirection.Diagonal:
                            // Diagonal: d grows from 0 at the top-left to 1 at the bottom-right.
                            // In a 3x3 area the denominator is 4, so the centre pixel gets 2 / 4 =
                            // 0.5.
                            d = 1.0 * (y + x) / (width + height - 2);
                            break;
                        case GradientDirection.Perpendicular:
                            // Perpendicular: d is the projection of the pixel onto the
                            // corner-to-corner vector, divided by that vector's squared length. It
                            // is 0 at the top-left and 1 at the bottom-right, and lines of equal
                            // colour run perpendicular to the diagonal.
                            d = (y * w1 + x * h1) / size2Sum;
                            break;
                        case GradientDirection.Radial:
                            // Radial: the centre gives d = 0 and the edge midpoints give 1. The
                            // corners would give about 1.41 and are clamped to 1.
                            var dx = (radialSizeX * y - maxSizeHalf) / maxSizeHalf; // -1 to 1
                            var dy = (radialSizeY * x - maxSizeHalf) / maxSizeHalf; // -1 to 1
                            d = Math.Sqrt(dx * dx + dy * dy);
                            if (d > 1) d = 1;
                            break;
                        default:
                            // Linear default: only orientation matters here. Horizontal spreads d
                            // over the columns, and any other value spreads it over the rows.
                            d = orientation == GradientOrientation.Horizontal ? 1.0 * y / w1 : 1.0 * x / h1;
                            break;
                    }
                    // Pixels before offsetStart get the start colour and pixels after offsetEnd
                    // get the end colour; in between, d is stretched to 0..1. For example, with
                    // offsets 0.2 and 0.6, d = 0.4 becomes (0.4 - 0.2) / 0.4 = 0.5.
                    if (d < offsetStart) d = 0;
                    else if (d > offsetEnd) d = 1;
                    else d = (d - offsetStart) / offsetDiff;

                    var offRed = GetGradient(redGradient, d);
                    var offGreen = GetGradient(greenGradient, d);
                    var offBlue = GetGradient(blueGradient, d);
                    var offAlpha = GetGradient(alphaGradient, d);

                    var colorF = new ColorF(Convert.ToSingle(startF.R + offRed * diffF.R), Convert.ToSingle(startF.G + offGreen * diffF.G), Convert.ToSingle(startF.B + offBlue * diffF.B), Convert.ToSingle(startF.A + offAlpha * diffF.A));

                    var red = (int)Math.Min(255, Math.Max(0, Math.Round(colorF.R + r.NextDouble() * randomMax - randomMaxHalf)));
                    var green = (int)Math.Min(255, Math.Max(0, Math.Round(colorF.G + r.NextDouble() * randomMax - randomMaxHalf)));
                    var blue = (int)Math.Min(255, Math.Max(0, Math.Round(colorF.B + r.NextDouble() * randomMax - randomMaxHalf)));
                    var alpha1 = (int)Math.Min(255, Math.Max(0, Math.Round(colorF.A + r.NextDouble() * randomMax - randomMaxHalf)));

                    IHeightmapPixel pixel;
                    // The HeightmapPixel constructors take blue, green and red, then alpha, in
                    // that order.
                    if (!alpha) pixel = new HeightmapPixel24((byte)blue, (byte)green, (byte)red);
                    else pixel = new HeightmapPixel32((byte)blue, (byte)green, (byte)red, (byte)alpha1);
                    unsafeBitmap.SetPixel(left + y, top + x, pixel);
                }
            }
            unsafeBitmap.UnlockBitmap();
            return unsafeBitmap.Bitmap;
        }

        /// <summary>
        /// Shapes a position d in 0..1 into a blend factor. Square and Root bend the curve below
        /// and above the line: d = 0.25 gives 0.0625 and 0.5. SinusSquareHalf is an S-curve from 0
        /// to 1, and SemiSinusSquareHalf averages it with the straight line. SinusSquare and Sinus
        /// rise to 1 at d = 0.5 and return to 0 at d = 1, so the end colour appears in the middle.
        /// Any other kind is linear.
        /// </summary>
        public static double GetGradient(this GradientKind kind, double d)
        {
            switch (kind)
            {
                case GradientKind.Square:
                    return d * d;
                case GradientKind.Root:
                    return Math.Sqrt(d);
                case GradientKind.SinusSquare:
                    return -Math.Cos(d * Math.PI * 2) / 2 + 0.5;
                case GradientKind.SinusSquareHalf:
                    return -Math.Cos(d * Math.PI) / 2 + 0.5;
                case GradientKind.SemiSinusSquareHalf:
                    return (-Math.Cos(d * Math.PI) / 2 + 0.5 + d) / 2;
                case GradientKind.Sinus:
                    return Math.Sin(d * Math.PI);
                default:
                    return d;
            }
        }

        /// <summary>
        /// Maps a GraphicsUnit to its CSS length suffix. Units without a direct counterpart, such
        /// as Display or Document, give an empty string.
        /// </summary>
        public static string ToCssString(this GraphicsUnit unit)
        {
            switch (unit)
            {
                case GraphicsUnit.Pixel:
                    return "px";
                case GraphicsUnit.Point:
                    return "pt";
                case GraphicsUnit.Millimeter:
                    return "mm";
                case GraphicsUnit.Inch:
                    return "in";
                default:
                    return "";
            }
        }
    }
}
