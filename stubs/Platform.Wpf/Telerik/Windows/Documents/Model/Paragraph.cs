// Stand-in for the Telerik UI for WPF library.
using Telerik.Windows.Documents.Layout;
namespace Telerik.Windows.Documents.Model
{
    public class Paragraph : Block
    {
        public RadTextAlignment TextAlignment { get; set; }

        public DocumentElementCollection<Inline> Inlines => new DocumentElementCollection<Inline>(this);
    }
}
