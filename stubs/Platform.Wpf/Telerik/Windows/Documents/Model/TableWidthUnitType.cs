// Stand-in for the Telerik UI for WPF library.
namespace Telerik.Windows.Documents.Model
{
    public enum TableWidthUnitType
    {
        Auto,
        Fixed,
        Percent
    }
}
