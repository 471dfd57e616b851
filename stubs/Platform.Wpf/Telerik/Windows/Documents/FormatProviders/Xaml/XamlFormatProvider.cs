// Stand-in for the Telerik UI for WPF library.
using Telerik.Windows.Documents.Model;
namespace Telerik.Windows.Documents.FormatProviders.Xaml
{
    public class XamlFormatProvider : Telerik.Windows.Documents.FormatProviders.DocumentFormatProviderBase
    {
    }
}
