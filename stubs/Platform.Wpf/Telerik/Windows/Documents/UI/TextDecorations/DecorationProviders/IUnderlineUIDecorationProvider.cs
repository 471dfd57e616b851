// Stand-in for the Telerik UI for WPF library.
namespace Telerik.Windows.Documents.UI.TextDecorations.DecorationProviders
{
    public interface IUnderlineUIDecorationProvider
    {
    }
}
