// Stand-in for the Telerik UI for WPF library.
using System.Windows.Controls;
namespace Telerik.Windows.Controls.GridView
{
    public class GridViewRowItem : Control
    {
        public bool IsSelected { get; set; }

        public bool IsCurrent { get; set; }
    }
}
