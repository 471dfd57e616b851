/*
 * Stores the colours, corner radius and border settings for one kind of themed portal element, and
 * paints a rectangle with them through GDI+. Create picks the subclass from the kind, and Copy
 * goes through Create, so navigation bars get the shadow subclass and panel headers the panel
 * subclass. Paint builds two Bézier paths from the rectangle and the clamped radius: one is filled
 * and the other is stroked. It then draws drop shadow, fill, reflex line, outline, per-side
 * borders and bottom fade in that order, so each later layer covers the earlier ones. The optional
 * colour and border properties are created on first read, so Paint and Copy never see them null.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;

namespace Valnonex.CUSTUtility.Core
{
    [TypeConverter(typeof(PropertySorter))]
    [DefaultProperty("BaseColor")]
    [DebuggerDisplay("Kind={KindName}")]
    [Serializable]
    public class PortalThemeItem
    {
        private int _radius;
        /// <summary>
        /// Set only by the constructor; Copy passes it to Create, so every copy refers to the same
        /// theme.
        /// </summary>
        private PortalTheme _theme;

        /// <summary>
        /// Backing fields stay null until the matching property is first read, which then stores a
        /// default OptionalColor.
        /// </summary>
        private OptionalColor _topStart;
        private OptionalColor _topEnd;
        private OptionalColor _bottomStart;
        private OptionalColor _bottomEnd;
        private OptionalColor _reflex;
        private OptionalColor _foreColor;

        private PortalThemeBorderBox _border;

        /// <summary>
        /// Internal, so outside code must go through Create, which chooses the subclass that Paint
        /// later detects by type.
        /// </summary>
        [Browsable(false)]
        internal PortalThemeItem(PortalTheme theme, PortalThemeKind kind)
        {
            _theme = theme;
            Kind = kind;
        }

        /// <summary>
        /// NavigationBar gets PortalThemeShadowItem, so Paint can draw its drop shadow. PanelHeader
        /// gets PortalThemePanelItem, so Paint can honour the panel flag. Every other kind gets the
        /// plain item.
        /// </summary>
        public static PortalThemeItem Create(PortalTheme theme, PortalThemeKind kind)
        {
            switch (kind)
            {
                case PortalThemeKind.NavigationBar:
                    return new PortalThemeShadowItem(theme, kind);
                case PortalThemeKind.PanelHeader:
                    return new PortalThemePanelItem(theme, kind);
                default:
                    return new PortalThemeItem(theme, kind);
            }
        }

        [DisplayName("Element Kind")]
        [PropertyOrder(0)]
        public string KindName => Kind.ToString(EnumStringChoice.Description);

        [Browsable(false)]
        public PortalThemeKind Kind { get; set; }

        // ---- Colors

        [DisplayName("Border")]
        [PropertyOrder(120)]
        public PortalThemeBorderBox Border
        {
            // Assigning null is not kept: the next read replaces it with a new default box. The
            // colour properties below behave the same way.
            get { return _border ?? (_border = new PortalThemeBorderBox()); }
            set { _border = value; }
        }

        [DisplayName("Base Color")]
        [PropertyOrder(110)]
        public Color BaseColor { get; set; }

        [DisplayName("Top Start")]
        [PropertyOrder(170)]
        public OptionalColor TopStart
        {
            get { return _topStart ?? (_topStart = new OptionalColor()); }
            set { _topStart = value; }
        }

        [DisplayName("Top End")]
        [PropertyOrder(190)]
        public OptionalColor TopEnd
        {
            get { return _topEnd ?? (_topEnd = new OptionalColor()); }
            set { _topEnd = value; }
        }

        [DisplayName("Bottom Start")]
        [PropertyOrder(210)]
        public OptionalColor BottomStart
        {
            get { return _bottomStart ?? (_bottomStart = new OptionalColor()); }
            set { _bottomStart = value; }
        }

        [DisplayName("Bottom End")]
        [PropertyOrder(230)]
        public OptionalColor BottomEnd
        {
            get { return _bottomEnd ?? (_bottomEnd = new OptionalColor()); }
            set { _bottomEnd = value; }
        }

        [DisplayName("Reflex")]
        [PropertyOrder(150)]
        public OptionalColor Reflex
        {
            get { return _reflex ?? (_reflex = new OptionalColor()); }
            set { _reflex = value; }
        }


        [DisplayName("Border Radius")]
        [PropertyOrder(140)]
        public int Radius
        {
            get { return _radius; }
            // Clamped to 0 through Kind.MaxRadius(). If that limit were 5, setting 8 stores 5 and
            // setting -2 stores 0. Kind must already be set, which the constructor guarantees,
            // because the limit depends on it.
            set { _radius = Math.Max(0, Math.Min(value, Kind.MaxRadius())); }
        }

        [DisplayName("Use Gradient")]
        [PropertyOrder(290)]
        [Browsable(false)]
        public bool HasGradient { get; set; }

        [PropertyOrder(291)]
        [Browsable(false)]
        public float Gradient { get; set; }

        [DisplayName("Dimming")]
        [PropertyOrder(300)]
        [Browsable(false)]
        public float Dimming { get; set; }

        [DisplayName("Fore Color")]
        [PropertyOrder(311)]
        public OptionalColor ForeColor
        {
            get { return _foreColor ?? (_foreColor = new OptionalColor()); }
            set { _foreColor = value; }
        }

        /// <summary>
        /// Each read allocates a new SolidBrush. With ForeColor disabled, it falls back to white
        /// for kinds where Prominent() is true and to black otherwise.
        /// </summary>
        [Browsable(false)]
        public Brush ForeColorBrush => new SolidBrush(ForeColor.Enabled ? ForeColor.Color :
            Kind.Prominent() ? Color.White : Color.Black);

        [Browsable(false)]
        public PortalTheme Theme => _theme;

        public PortalThemedRectangle Paint(Graphics g, int left, int top, int right, int bottom, bool panel = false)
        {
            // Wraps the edges in a PortalThemedRectangle tagged with this item's Kind and returns
            // what the main overload returns.
            return Paint(g, new PortalThemedRectangle(Kind, left, top, right, bottom), panel);
        }

        public PortalThemedRectangle Paint(Graphics g, PortalThemedRectangle themedRectangle, bool panel = false)
        {
            Rectangle rectangle = themedRectangle.AsRectangle();
            // The type checks gate the optional layers: the drop shadow exists only for the shadow
            // subclass. A panel request on anything but the panel subclass is cleared, so such
            // items always paint normally.
            PortalThemeShadowItem shadow = this as PortalThemeShadowItem;
            PortalThemePanelItem panelItem = this as PortalThemePanelItem;
            if (panelItem == null)
                panel = false;

            // Selected and hover navigation bar states are always square. Their border later
            // becomes only top and bottom lines.
            float radius = Kind.In(PortalThemeKind.NavigationBarSelected, PortalThemeKind.NavigationBarHover)
                ? 0
                : Math.Max(Radius, 0);

            // Panel mode caps the corner radius at 3 whatever Radius holds.
            if (panel)
                radius = Math.Min(radius, 3);

            PortalThemeArea
                area = new PortalThemeArea();

            // The area coordinates are filled only for rounded shapes; below 1 both paths use the
            // plain rectangle and never read them.
            if (radius >= 1)
            {
                float r0 = radius;
                // r00 scales the radius by the fixed factor, and r1 is what is left. For radius 4,
                // r00 ≈ 2.209 and r1 ≈ 1.791, so l0 = Left, l1 = Left + 1.791 and l2 = Left + 4.
                // Index 0 is the edge, 1 the control point and 2 the end of the curve.
                float r00 = (float)((decimal)r0 * 0.5522847498307933984022516323m);
                float r1 = r0 - r00;

                area.l0 = rectangle.Left;
                area.l1 = rectangle.Left + r1;
                area.l2 = rectangle.Left + r0;

                area.t0 = rectangle.Top;
                area.t1 = rectangle.Top + r1;
                area.t2 = rectangle.Top + r0;

                area.r0 = rectangle.Right;
                area.r1 = rectangle.Right - r1;
                area.r2 = rectangle.Right - r0;

                area.b0 = rectangle.Bottom;
                area.b1 = rectangle.Bottom - r1;
                area.b2 = rectangle.Bottom - r0;
            }

            // This path is the one filled later. Despite its name, the outline is stroked along
            // baseArea.
            GraphicsPath borderArea = new GraphicsPath();
            if (radius < 1)
            {
                borderArea.AddRectangle(rectangle);
            }
            else
            {
                // AddBeziers needs 3n+1 points. Straight edges are written as Bézier segments
                // whose control points repeat an end point. The square-bottom list has 19 points
                // (6 segments) and the rounded list 25 (8 segments); any added point must keep
                // that count.
                var t = new System.Collections.Generic.List<PointF>();

                t.Add(area.l2, area.t0);
                t.Add(area.l1, area.t0);
                t.Add(area.l0, area.t1);
                t.Add(area.l0, area.t2);

                t.Add(area.l0, area.t2);
                t.Add(area.l0, area.b0);

                // Panel, panel header and tab strip kinds, outside panel mode, get square bottom
                // corners so they meet the content beneath them. Other kinds round all four
                // corners.
                if (Kind.In(PortalThemeKind.PanelActive, PortalThemeKind.PanelHeader, PortalThemeKind.TabStripItem, PortalThemeKind.TabStripSelectedItem) && !panel)
                {
                    t.Add(area.l0, area.b0);
                    t.Add(area.l0, area.b0);
                    t.Add(area.r0, area.b0);
                    t.Add(area.r0, area.b0);
                    t.Add(area.r0, area.b0);
                }
                else
                {
                    t.Add(area.l0, area.b2);
                    t.Add(area.l0, area.b1);
                    t.Add(area.l1, area.b0);
                    t.Add(area.l2, area.b0);

                    t.Add(area.l2, area.b0);
                    t.Add(area.r2, area.b0);
                    t.Add(area.r2, area.b0);
                    t.Add(area.r1, area.b0);
                    t.Add(area.r0, area.b1);
                    t.Add(area.r0, area.b2);

                    t.Add(area.r0, area.b2);
                }

                t.Add(area.r0, area.t2);
                t.Add(area.r0, area.t2);
                t.Add(area.r0, area.t1);
                t.Add(area.r1, area.t0);
                t.Add(area.r2, area.t0);

                t.Add(area.r2, area.t0);
                t.Add(area.l2, area.t0);
                t.Add(area.l2, area.t0);

                borderArea.AddBeziers(t.ToArray());
            }

            // This path starts at the bottom right and runs up, across the top and down the left
            // side. It is the outline that the border pen strokes.
            GraphicsPath baseArea = new GraphicsPath();
            if (radius < 1)
            {
                // For the square-bottom kinds, the coordinate pairs run bottom-right, top-right,
                // top-left, bottom-left. The bottom edge is left out of the stroke.
                if (Kind.In(PortalThemeKind.PanelActive, PortalThemeKind.PanelHeader, PortalThemeKind.TabStripItem, PortalThemeKind.TabStripSelectedItem) && !panel)
                    baseArea.AddLinePoints(rectangle.Right, rectangle.Bottom, rectangle.Right, rectangle.Top, rectangle.Left, rectangle.Top, rectangle.Left, rectangle.Bottom);
                else
                    baseArea.AddRectangle(rectangle);
            }
            else
            {
                var t = new System.Collections.Generic.List<PointF>();

                // The first point must equal the last end point of the previous list position,
                // because AddBeziers chains segments from it. Square kinds start at the bottom
                // corner, rounded kinds where the bottom-right curve ends.
                if (Kind.In(PortalThemeKind.PanelActive, PortalThemeKind.PanelHeader, PortalThemeKind.TabStripItem, PortalThemeKind.TabStripSelectedItem) && !panel)
                {
                    t.Add(area.r0, area.b0);
                    t.Add(area.r0, area.b0);
                }
                else
                {
                    t.Add(area.r0, area.b2);
                    t.Add(area.r0, area.b2);
                }

                t.Add(area.r0, area.t2);
                t.Add(area.r0, area.t2);
                t.Add(area.r0, area.t1);
                t.Add(area.r1, area.t0);
                t.Add(area.r2, area.t0);

                t.Add(area.r2, area.t0);
                t.Add(area.l2, area.t0);
                t.Add(area.l2, area.t0);
                t.Add(area.l1, area.t0);
                t.Add(area.l0, area.t1);
                t.Add(area.l0, area.t2);

                t.Add(area.l0, area.t2);

                if (Kind.In(PortalThemeKind.PanelActive, PortalThemeKind.PanelHeader, PortalThemeKind.TabStripItem, PortalThemeKind.TabStripSelectedItem) && !panel)
                {
                    t.Add(area.l0, area.b0);
                    t.Add(area.l0, area.b0);

                    // Only TabStripItem closes the outline along the bottom, adding one segment
                    // for 19 points. The other square kinds stay open at 16 points.
                    if (Kind.In(PortalThemeKind.TabStripItem))
                    {
                        t.Add(area.l0, area.b0);
                        t.Add(area.r0, area.b0);
                        t.Add(area.r0, area.b0);
                    }
                }
                else
                {
                    t.Add(area.l0, area.b2);
                    t.Add(area.l0, area.b2);
                    t.Add(area.l0, area.b1);
                    t.Add(area.l1, area.b0);
                    t.Add(area.l2, area.b0);

                    t.Add(area.l2, area.b0);
                    t.Add(area.r2, area.b0);
                    t.Add(area.r2, area.b0);
                    t.Add(area.r1, area.b0);
                    t.Add(area.r0, area.b1);
                    t.Add(area.r0, area.b2);
                }

                baseArea.AddBeziers(t.ToArray());
            }

            if (shadow != null)
            {
                switch (Kind)
                {
                    case PortalThemeKind.NavigationBar:
                        if (shadow.HasDropShadow)
                        {
                            // A strip 8 pixels tall straddles the bottom edge. It fades from alpha
                            // 102 to fully transparent in the drop shadow colour. It is drawn
                            // before the fill, so the half inside the shape is covered and only
                            // the part below shows.
                            RectangleF shadowRect = new RectangleF(rectangle.Left + 1, rectangle.Bottom - 4,
                                rectangle.Width - 2, 8);
                            RectangleF shadowRect2 = new RectangleF(rectangle.Left + 1, rectangle.Bottom - 4,
                                rectangle.Width - 2, 8.1f);
                            g.FillRectangle(
                                new LinearGradientBrush(shadowRect2, Color.FromArgb(102, shadow.DropShadow),
                                    Color.FromArgb(0, shadow.DropShadow), LinearGradientMode.Vertical), shadowRect);
                        }
                        break;
                }
            }

            // Panel mode fills with the panel background and never uses the gradient below.
            Brush brush = new SolidBrush(panel ? panelItem.PanelBackground : BaseColor);
            if ((TopStart.Enabled || BottomEnd.Enabled) && !panel)
            {
                // Gradient stops run top to bottom. A disabled TopStart or BottomEnd falls back to
                // BaseColor, and BottomStart counts only when TopEnd is enabled. With TopStart,
                // TopEnd and BottomStart enabled, the positions are 0, 0.49, 0.495, 1. The colours
                // are TopStart, TopEnd, BottomStart and BaseColor, which gives a near-hard split
                // at the middle.
                PairList<float, Color> gradient = new PairList<float, Color>
                {
                    {0, TopStart.Enabled ? TopStart.Color : BaseColor}
                };
                if (TopEnd.Enabled)
                {
                    if (BottomStart.Enabled)
                    {
                        gradient.Add(0.49f, TopEnd.Color);
                        gradient.Add(0.495f, BottomStart.Color);
                    }
                    else
                    {
                        gradient.Add(0.4999f, TopEnd.Color);
                    }
                }
                gradient.Add(1, (BottomEnd.Enabled ? BottomEnd.Color : BaseColor));

                // The black end colours are placeholders that InterpolationColors replaces. The
                // angle of 90 makes the blend run vertically.
                LinearGradientBrush linearGradientBrush = new LinearGradientBrush(rectangle, Color.Black,
                    Color.Black, 90f, false);
                var colorBlend = new ColorBlend
                {
                    Positions = gradient.Select(p => p.First).ToArray(),
                    Colors = gradient.Select(c => c.Second).ToArray()
                };
                linearGradientBrush.InterpolationColors = colorBlend;
                brush = linearGradientBrush;
            }
            g.FillPath(brush, borderArea);

            // Reflex
            if (Reflex.Enabled && !panel)
            {
                // Below radius 1.5 the reflex is a straight highlight one pixel under the top
                // edge. Otherwise it follows the rounded top edge.
                if (radius < 1.5f)
                    g.DrawLine(new Pen(Reflex.Color), rectangle.Left + 0.5f, rectangle.Top + 1, rectangle.Right - 0.5f, rectangle.Top + 1);
                else
                {
                    // The arc is shrunk by one pixel when a border is drawn, so it sits inside the
                    // stroke. Only the top coordinates of area are overwritten. Both paths are
                    // already built at this point, so the change affects only this 10-point,
                    // three-segment path.
                    float r0 = (Border.Width < 1 ? radius : radius - 1);
                    float r00 = (float)((decimal)r0 * 0.5522847498307933984022516323m);
                    float r1 = r0 - r00;

                    area.t0 = rectangle.Top + 1;
                    area.t1 = rectangle.Top + radius - r00;
                    area.t2 = rectangle.Top + radius;

                    var t = new System.Collections.Generic.List<PointF>();

                    t.Add(area.r0, area.t2);
                    t.Add(area.r0, area.t1);
                    t.Add(area.r1, area.t0);
                    t.Add(area.r2, area.t0);
                    t.Add(area.r2, area.t0);

                    t.Add(area.l2, area.t0);
                    t.Add(area.l2, area.t0);
                    t.Add(area.l1, area.t0);
                    t.Add(area.l0, area.t1);
                    t.Add(area.l0, area.t2);

                    GraphicsPath g2 = new GraphicsPath();

                    g2.AddBeziers(t.ToArray());

                    g.DrawPath(new Pen(Reflex.Color, 1), g2);

                }
            }

            // Border
            if (Border.Width > 0)
            {
                // Square navigation bar states draw only the top and bottom lines, leaving the
                // sides open.
                if (Kind.In(PortalThemeKind.NavigationBarSelected, PortalThemeKind.NavigationBarHover))
                {
                    g.DrawLine(new Pen(Border.Color, Border.Width), rectangle.Left, rectangle.Top, rectangle.Right,
                        rectangle.Top);
                    g.DrawLine(new Pen(Border.Color, Border.Width), rectangle.Left, rectangle.Bottom, rectangle.Right,
                        rectangle.Bottom);
                }
                else
                {
                    // In panel mode without HasPanelBorder, a fixed grey replaces Border.Color.
                    g.DrawPath(new Pen((panel && !panelItem.HasPanelBorder) ? Color.FromArgb(0xc2, 0xc3, 0xc6) : Border.Color, Border.Width), baseArea);
                }
            }

            // Per-side borders are straight lines along the rectangle edges, drawn on top of
            // everything before. They ignore the radius and are skipped for any side whose width
            // is 0.
            if (!Border.Common)
            {
                if (Border.Left.Width > 0)
                    g.DrawLine(new Pen(Border.Left.Color, Border.Left.Width), rectangle.Left,
                        rectangle.Top, rectangle.Left, rectangle.Bottom);
                if (Border.Top.Width > 0)
                    g.DrawLine(new Pen(Border.Top.Color, Border.Top.Width), rectangle.Left,
                        rectangle.Top, rectangle.Right, rectangle.Top);
                if (Border.Right.Width > 0)
                    g.DrawLine(new Pen(Border.Right.Color, Border.Right.Width), rectangle.Right,
                        rectangle.Top, rectangle.Right, rectangle.Bottom);
                if (Border.Bottom.Width > 0)
                    g.DrawLine(new Pen(Border.Bottom.Color, Border.Bottom.Width), rectangle.Left,
                        rectangle.Bottom, rectangle.Right, rectangle.Bottom);
            }

            // PanelActive ends with a 7-pixel strip at the bottom. It fades from transparent to
            // opaque BaseColor downward and runs one pixel past the bottom edge.
            if (Kind.In(PortalThemeKind.PanelActive))
            {
                Rectangle shadowRect = new Rectangle(rectangle.Left + 1, rectangle.Bottom - 6, rectangle.Width - 2, 7);
                LinearGradientBrush lgb = new LinearGradientBrush(shadowRect, Color.Black, Color.Black, 90f, false);
                ColorBlend cs = new ColorBlend();
                cs.Positions = new[] { 0f, 1f };
                cs.Colors = new[] { Color.FromArgb(0, BaseColor), BaseColor };
                lgb.InterpolationColors = cs;
                g.FillRectangle(lgb, shadowRect);
            }

            // Returns the rectangle it was given, so the two overloads give callers the same
            // result.
            return themedRectangle;
        }

        public virtual PortalThemeItem Copy(PortalThemeKind kind)
        {
            // Creating through Create means the copy's subclass follows the new kind, not this
            // item's type.
            PortalThemeItem copy = Create(_theme, kind);

            copy.BaseColor = BaseColor;
            // The reads go through the lazy getters, so Copy is always called on a non-null
            // instance.
            copy.Border = Border.Copy();
            copy.TopStart = TopStart.Copy();
            copy.TopEnd = TopEnd.Copy();
            copy.BottomStart = BottomStart.Copy();
            copy.BottomEnd = BottomEnd.Copy();
            // Assigned after creation, so the value is clamped again to the new kind's MaxRadius.
            copy.Radius = Radius;
            copy.HasGradient = HasGradient;
            copy.Reflex = Reflex.Copy();
            copy.Dimming = Dimming;
            copy.ForeColor = ForeColor.Copy();
            return copy;
        }
    }
}
