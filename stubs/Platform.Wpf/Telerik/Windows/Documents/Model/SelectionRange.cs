// Stand-in for the Telerik UI for WPF library.
namespace Telerik.Windows.Documents.Model
{
    public class SelectionRange
    {
        public DocumentPosition StartPosition { get; set; }
        public DocumentPosition EndPosition { get; set; }
    }
}
