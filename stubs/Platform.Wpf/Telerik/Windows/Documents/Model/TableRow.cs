// Stand-in for the Telerik UI for WPF library.
namespace Telerik.Windows.Documents.Model
{
    public class TableRow : DocumentElement
    {
        public double Height { get; set; }
        public DocumentElementCollection<TableCell> Cells => new DocumentElementCollection<TableCell>(this);
    }
}
