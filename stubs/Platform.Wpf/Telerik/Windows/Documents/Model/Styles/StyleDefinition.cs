// Stand-in for the Telerik UI for WPF library.
namespace Telerik.Windows.Documents.Model.Styles
{
    public class StyleDefinition
    {
        public SpanProperties SpanStyle { get; } = new SpanProperties();
    }
}
