// Stand-in for the application platform (workflow designer support).
using System.Windows;
using System.Windows.Media;
namespace Valnonex.Workflows.Activities.Common.Data.PlaceHolder
{
    /// <summary>Default text style of a rich text editor; zero or default values mean "not set".</summary>
    public class FormatSettings
    {
        public FontFamily FontFamily { get; set; }
        public double FontSize { get; set; }
        public FontWeight FontWeight { get; set; }
        public Color ForegroundColor { get; set; }
        public Color BackgroundColor { get; set; }
    }
}
