// Stand-in for the Telerik UI for WPF library.
using System.Collections.ObjectModel;
namespace Telerik.Windows.Documents.Model
{
    public class SelectionRangeCollection : Collection<SelectionRange>
    {
        public SelectionRange First => Count > 0 ? this[0] : null;
    }
}
