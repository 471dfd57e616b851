// Stand-in for the Telerik UI for WPF library.
using Telerik.Windows.Documents.Model;
namespace Telerik.Windows.Documents.Base
{
    public static class ClipboardEx
    {
        public static DocumentFragment Document { get; set; }

        public static DocumentFragment GetDocument() => Document;
    }
}
