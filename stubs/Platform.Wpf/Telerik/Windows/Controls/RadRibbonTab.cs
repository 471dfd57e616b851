// Stand-in for the Telerik UI for WPF library.
using System.Windows.Controls;
namespace Telerik.Windows.Controls
{
    public class RadRibbonTab : HeaderedItemsControl
    {
    }
}
