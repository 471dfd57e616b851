// Stand-in for the Telerik UI for WPF library.
namespace Telerik.Windows.Controls
{
    public static class StyleManager
    {
        public static Theme ApplicationTheme { get; set; }
    }
}
