// Stand-in for the Telerik UI for WPF library.
using System.Windows;
using System.Windows.Media;
namespace Telerik.Windows.Documents.Model.Styles
{
    public class SpanProperties
    {
        public FontFamily FontFamily { get; set; }
        public double FontSize { get; set; }
        public FontWeight FontWeight { get; set; }
        public Color ForeColor { get; set; }
        public Color HighlightColor { get; set; }
    }
}
