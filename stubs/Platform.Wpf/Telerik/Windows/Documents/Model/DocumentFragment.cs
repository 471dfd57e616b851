// Stand-in for the Telerik UI for WPF library.
namespace Telerik.Windows.Documents.Model
{
    public class DocumentFragment : DocumentElement
    {
    }
}
