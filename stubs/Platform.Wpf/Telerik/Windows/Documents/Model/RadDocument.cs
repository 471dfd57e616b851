// Stand-in for the Telerik UI for WPF library.
using Telerik.Windows.Documents.Model.Styles;
namespace Telerik.Windows.Documents.Model
{
    public class RadDocument : DocumentElement
    {
        public DocumentSelection Selection { get; } = new DocumentSelection();
        public DocumentPosition CaretPosition { get; } = new DocumentPosition();
        public StyleDefinition Style { get; } = new StyleDefinition();
        public DocumentElementCollection<Section> Sections => new DocumentElementCollection<Section>(this);
    }
}
