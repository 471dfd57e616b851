// Stand-in for the Telerik UI for WPF library.
using System.ComponentModel.Composition.Primitives;
namespace Telerik.Windows.Documents.UI.Extensibility
{
    public static class RadCompositionInitializer
    {
        public static ComposablePartCatalog Catalog { get; set; }
    }
}
