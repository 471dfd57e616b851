// Stand-in for the Telerik UI for WPF library.
namespace Telerik.Windows.Documents.Layout
{
    public enum RadVerticalAlignment
    {
        Top,
        Center,
        Bottom
    }
}
