// Stand-in for the Telerik UI for WPF library.
using System.Windows.Media;
using Telerik.Windows.Documents.Layout;
namespace Telerik.Windows.Documents.Model
{
    public class TableCell : DocumentElement
    {
        public TableWidthUnit PreferredWidth { get; set; }
        public RadTextAlignment TextAlignment { get; set; }
        public RadVerticalAlignment VerticalAlignment { get; set; }
        public Color Background { get; set; }
        public DocumentElementCollection<Block> Blocks => new DocumentElementCollection<Block>(this);
    }
}
