/*
 * Small independent value holders for portal theming: an enum naming the themed areas, a color
 * with an on/off flag, a rectangle stored as its four edges, and a color with float channels. They
 * share no state and need no call order.
 */
using System.Drawing;

namespace Valnonex.CUSTUtility.Core
{
    /// <summary>The themed areas of the portal.</summary>
    public enum PortalThemeKind
    {
        Theme, Button, ButtonTouch, DecentButton, DecentButtonTouch, NavigationBar, NavigationBarHover, NavigationBarSelected,
        PanelActive, PanelHeader, PortalChoiceButton, TabStripItem, TabStripSelectedItem, TabulatorButtonActive,
        TabulatorButtonActiveTouch, TabulatorButtonInactive, TabulatorButtonInactiveTouch
    }

    /// <summary>A color that can be switched on or off.</summary>
    public class OptionalColor
    {
        public OptionalColor() { }
        public OptionalColor(bool enabled, Color color) { Enabled = enabled; Color = color; }
        /// <summary>
        /// Color.FromArgb with three values gives alpha 255 and throws for a channel outside 0 to
        /// 255.
        /// </summary>
        public OptionalColor(bool enabled, int red, int green, int blue) : this(enabled, Color.FromArgb(red, green, blue)) { }

        public bool Enabled { get; set; }
        public Color Color { get; set; }

        public OptionalColor Copy() => new OptionalColor(Enabled, Color);
    }

    /// <summary>A rectangle painted for a theme kind, given by its four edges.</summary>
    public class PortalThemedRectangle
    {
        public PortalThemedRectangle(PortalThemeKind kind, int left, int top, int right, int bottom)
        {
            Kind = kind; Left = left; Top = top; Right = right; Bottom = bottom;
        }

        public PortalThemeKind Kind { get; }
        public int Left { get; }
        public int Top { get; }
        public int Right { get; }
        public int Bottom { get; }

        /// <summary>
        /// Width and height are derived from the edges: left 10, top 20, right 110 and bottom 70
        /// give X 10, Y 20, width 100 and height 50.
        /// </summary>
        public Rectangle AsRectangle() => Rectangle.FromLTRB(Left, Top, Right, Bottom);
    }

    /// <summary>A color with float channels on a 0..255 scale.</summary>
    public struct ColorF
    {
        public ColorF(float r, float g, float b, float a) { R = r; G = g; B = b; A = a; }
        /// <summary>
        /// The byte channels are widened unchanged, so red 255 becomes 255f, not 1.
        /// </summary>
        public ColorF(Color c) : this(c.R, c.G, c.B, c.A) { }

        public float R { get; }
        public float G { get; }
        public float B { get; }
        public float A { get; }
    }
}
