// Stand-in for the Telerik UI for WPF library.
using Telerik.Windows.Documents.Model;
namespace Telerik.Windows.Documents.FormatProviders.Html
{
    public class HtmlFormatProvider : Telerik.Windows.Documents.FormatProviders.DocumentFormatProviderBase
    {
    }
}
