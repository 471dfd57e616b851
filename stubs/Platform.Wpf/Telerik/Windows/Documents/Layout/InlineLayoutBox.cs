// Stand-in for the Telerik UI for WPF library.
using Telerik.Windows.Documents.Model;
namespace Telerik.Windows.Documents.Layout
{
    public class InlineLayoutBox
    {
        public Inline AssociatedInline { get; set; }
    }
}
