// Stand-in for the Telerik UI for WPF library.
namespace Telerik.Windows.Documents.Model
{
    public enum BorderStyle
    {
        None,
        Single
    }
}
