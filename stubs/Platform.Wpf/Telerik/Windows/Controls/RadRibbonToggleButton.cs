// Stand-in for the Telerik UI for WPF library.
using System.Windows.Controls.Primitives;
namespace Telerik.Windows.Controls
{
    public class RadRibbonToggleButton : ToggleButton
    {
        public string Text { get; set; }
    }
}
