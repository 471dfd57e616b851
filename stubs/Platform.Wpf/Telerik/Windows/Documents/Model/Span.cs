// Stand-in for the Telerik UI for WPF library.
using System.Windows;
using System.Windows.Media;
using Telerik.Windows.Documents.UI.TextDecorations.DecorationProviders;
namespace Telerik.Windows.Documents.Model
{
    public class Span : Inline
    {
        public Span()
        {
        }

        public Span(string text)
        {
            Text = text;
        }

        public string Text { get; set; }
        public Color ForeColor { get; set; }
        public Color HighlightColor { get; set; }
        public double FontSize { get; set; }
        public FontFamily FontFamily { get; set; }
        public FontWeight FontWeight { get; set; }
        public FontStyle FontStyle { get; set; }
        public IUnderlineUIDecorationProvider UnderlineDecoration { get; set; }
    }
}
