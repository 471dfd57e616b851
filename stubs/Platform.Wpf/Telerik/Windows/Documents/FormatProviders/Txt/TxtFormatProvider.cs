// Stand-in for the Telerik UI for WPF library.
using Telerik.Windows.Documents.Model;
namespace Telerik.Windows.Documents.FormatProviders.Txt
{
    public class TxtFormatProvider : Telerik.Windows.Documents.FormatProviders.DocumentFormatProviderBase
    {
    }
}
