// Stand-in for the Telerik UI for WPF library.
using System.Collections.Generic;
using Telerik.Windows.Documents.Layout;
namespace Telerik.Windows.Documents.Model
{
    public class DocumentSelection
    {
        public SelectionRangeCollection Ranges { get; } = new SelectionRangeCollection();

        public List<InlineLayoutBox> SelectedBoxes { get; } = new List<InlineLayoutBox>();

        public IEnumerable<InlineLayoutBox> GetSelectedBoxes() => SelectedBoxes;
    }
}
