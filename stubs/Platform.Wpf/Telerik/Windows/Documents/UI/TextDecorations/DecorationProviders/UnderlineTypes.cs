// Stand-in for the Telerik UI for WPF library.
namespace Telerik.Windows.Documents.UI.TextDecorations.DecorationProviders
{
    public static class UnderlineTypes
    {
        public static IUnderlineUIDecorationProvider Line { get; } = new LineDecoration();

        private sealed class LineDecoration : IUnderlineUIDecorationProvider
        {
        }
    }
}
