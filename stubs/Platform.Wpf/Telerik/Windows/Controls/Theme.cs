// Stand-in for the Telerik UI for WPF library.
namespace Telerik.Windows.Controls
{
    public abstract class Theme
    {
    }
}
