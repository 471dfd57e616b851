// Stand-in for the platform's WPF controls (Valnonex.WPF.Controls).
using System.Windows;
namespace Valnonex.WPF.Controls.Lookups
{
    public static class GridViewColumnResize
    {
        public static readonly DependencyProperty EnabledProperty = DependencyProperty.RegisterAttached("Enabled", typeof(bool), typeof(GridViewColumnResize));
        public static readonly DependencyProperty WidthProperty = DependencyProperty.RegisterAttached("Width", typeof(string), typeof(GridViewColumnResize));
    }
}
