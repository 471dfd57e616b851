// Stand-in for the Telerik UI for WPF library.
namespace Telerik.Windows.Documents.Model
{
    public class TableBorders
    {
        public TableBorders(Border all)
        {
            All = all;
        }

        public Border All { get; }
    }
}
