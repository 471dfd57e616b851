// Stand-in for the Telerik UI for WPF library.
using System.Linq;
namespace Telerik.Windows.Documents.Model
{
    public class Table : Block
    {
        public Table()
        {
        }

        public Table(int rowCount, int columnCount)
        {
            for (int r = 0; r < rowCount; r++)
            {
                TableRow row = new TableRow();
                for (int c = 0; c < columnCount; c++)
                    row.Children.Add(new TableCell());
                Children.Add(row);
            }
        }

        public TableBorders Borders { get; set; }
        public TableLayoutMode LayoutMode { get; set; }
        public TableWidthUnit PreferredWidth { get; set; }
        public DocumentElementCollection<TableRow> Rows => new DocumentElementCollection<TableRow>(this);

        public TableWidthUnit GetGridColumnWidth(int columnIndex)
        {
            TableRow first = Rows.FirstOrDefault();
            TableCell cell = first?.Cells.ElementAtOrDefault(columnIndex);
            return cell?.PreferredWidth;
        }
    }
}
