/*
 * Builds rounded-rectangle outlines as GraphicsPath objects made of cubic Bézier segments, and can
 * fill and stroke them on a Graphics. Every overload converts its input to a RectangleF and ends
 * in the RectangleF versions, and drawing always goes through GetRoundedRectanglePath.
 */
namespace Valnonex.CUSTUtility.Core {
    using System;
    using System.Drawing;
    using System.Drawing.Drawing2D;
    using System.Collections.Generic;

    public static class GraphicsUtils {

        /// <summary>
        /// Width and height are right minus left and bottom minus top, so reversed edges give
        /// negative sizes.
        /// </summary>
        public static void DrawRoundedRectangle(Graphics g, double left, double top, double right, double bottom, double cornerRadius, Brush br, Pen pn) {
            var rect = new RectangleF((float)left, (float)top, (float)(right - left), (float)(bottom - top));
            DrawRoundedRectangle(g, rect, cornerRadius, br, pn);
        }

        public static void DrawRoundedRectangle(Graphics g, Rectangle rectangle, double cornerRadius, Brush br, Pen pn) {
            var rect = new RectangleF(rectangle.Left, rectangle.Top, rectangle.Width, rectangle.Height);
            DrawRoundedRectangle(g, rect, cornerRadius, br, pn);
        }

        public static GraphicsPath GetRoundedRectanglePath(float x, float y, float width, float height, double cornerRadius) =>
                GetRoundedRectanglePath(new RectangleF(x, y, width, height), cornerRadius);
        public static GraphicsPath GetRoundedRectanglePath(PointF point, SizeF size, double cornerRadius) =>
                GetRoundedRectanglePath(new RectangleF(point, size), cornerRadius);

        /// <summary>
        /// The caller owns the returned path, which is IDisposable.
        /// </summary>
        public static GraphicsPath GetRoundedRectanglePath(RectangleF rectangle, double cornerRadius) {

            // A negative radius counts as zero, and any radius below 1 gives a plain rectangle.
            cornerRadius = Math.Max(cornerRadius, 0);

            // https://www.codeproject.com/Articles/2286/CREATING-ROUNDED-CORNER-RECTANGLES-USING-GDI
            var path = new GraphicsPath();

            if(cornerRadius < 1d) {
                path.AddRectangle( rectangle );
            } else {

                // Each corner curve spans cornerRadius along both edges from its corner; b scales
                // the radius by the constant and c is the remainder, so the inner control points
                // sit c in from the edges. Example: a 100 x 50 rectangle at the origin with radius
                // 10 gives b about 5.52, c about 4.48, f = i = 10, k = 90 and m = 40.
                float diameter = (float)cornerRadius;
                float b = (float)((decimal)cornerRadius * 0.5522847498307933984022516323M);
                float c = diameter - b;
                float e = rectangle.Left + c, f = rectangle.Left + diameter;
                float g = rectangle.Top + c, i = rectangle.Top + diameter;
                float j = rectangle.Right - c, k = rectangle.Right - diameter;
                float l = rectangle.Bottom - c, m = rectangle.Bottom - diameter;

                // 25 points make 8 segments, since AddBeziers takes a start point plus three
                // points per segment. Four corner curves alternate with four straight edges whose
                // control points lie on the edge, going from the top-left corner down the left
                // side, along the bottom, up the right side and back along the top.
                var list = new List<PointF>() {
                        new PointF(f, rectangle.Top),
                        new PointF(e, rectangle.Top),
                        new PointF(rectangle.Left, g),
                        new PointF(rectangle.Left, i),
                        new PointF(rectangle.Left, i),
                        new PointF(rectangle.Left, m),
                        new PointF(rectangle.Left, m),
                        new PointF(rectangle.Left, l),
                        new PointF(e, rectangle.Bottom),
                        new PointF(f, rectangle.Bottom),
                        new PointF(f, rectangle.Bottom),
                        new PointF(k, rectangle.Bottom),
                        new PointF(k, rectangle.Bottom),
                        new PointF(j, rectangle.Bottom),
                        new PointF(rectangle.Right, l),
                        new PointF(rectangle.Right, m),
                        new PointF(rectangle.Right, m),
                        new PointF(rectangle.Right, i),
                        new PointF(rectangle.Right, i),
                        new PointF(rectangle.Right, g),
                        new PointF(j, rectangle.Top),
                        new PointF(k, rectangle.Top),
                        new PointF(k, rectangle.Top),
                        new PointF(f, rectangle.Top),
                        new PointF(f, rectangle.Top)
                    };

                path.AddBeziers(list.ToArray());

            }
            return path;
        }


        /// <summary>
        /// Sets SmoothingMode on g and leaves it set. The fill is drawn before the outline so the
        /// pen stays visible, and a null brush or pen skips that step.
        /// </summary>
        public static void DrawRoundedRectangle(Graphics g, RectangleF rectangle, double cornerRadius, Brush br, Pen pn) {

            // https://www.codeproject.com/Articles/2286/CREATING-ROUNDED-CORNER-RECTANGLES-USING-GDI
            g.SmoothingMode = SmoothingMode.HighQuality;

            var path = GetRoundedRectanglePath(rectangle, cornerRadius);

            if(br != null) {
                g.FillPath(br, path);
            }
            if(pn != null) {
                g.DrawPath(pn, path);
            }
        }

    }
}
