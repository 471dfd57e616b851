// Stand-in for the Telerik UI for WPF library.
namespace Telerik.Windows.Documents.Model
{
    public class Section : DocumentElement
    {
        public DocumentElementCollection<Block> Blocks => new DocumentElementCollection<Block>(this);
    }
}
