// Stand-in for the Telerik UI for WPF library.
using System.Windows.Media;
namespace Telerik.Windows.Documents.Model
{
    public class Border
    {
        public Border(double thickness, BorderStyle style, Color color)
        {
            Thickness = thickness;
            Style = style;
            Color = color;
        }

        public double Thickness { get; }
        public BorderStyle Style { get; }
        public Color Color { get; }
    }
}
