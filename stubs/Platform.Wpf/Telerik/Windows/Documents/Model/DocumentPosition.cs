// Stand-in for the Telerik UI for WPF library.
namespace Telerik.Windows.Documents.Model
{
    public class DocumentPosition
    {
        public Inline CurrentInline { get; set; }

        public Inline GetCurrentInline() => CurrentInline;
    }
}
