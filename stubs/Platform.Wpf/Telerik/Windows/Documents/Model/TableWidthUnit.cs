// Stand-in for the Telerik UI for WPF library.
namespace Telerik.Windows.Documents.Model
{
    public class TableWidthUnit
    {
        public TableWidthUnit(TableWidthUnitType type, double value = 0)
        {
            Type = type;
            Value = value;
        }

        public TableWidthUnitType Type { get; }
        public double Value { get; }
    }
}
