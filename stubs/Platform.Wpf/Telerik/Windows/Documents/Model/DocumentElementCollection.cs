// Stand-in for the Telerik UI for WPF library.
using System.Collections.ObjectModel;
namespace Telerik.Windows.Documents.Model
{
    public class DocumentElementCollection : Collection<DocumentElement>
    {
        private readonly DocumentElement _owner;

        public DocumentElementCollection(DocumentElement owner)
        {
            _owner = owner;
        }

        protected override void InsertItem(int index, DocumentElement item)
        {
            item.Parent = _owner;
            base.InsertItem(index, item);
        }

        public DocumentElement First => Count > 0 ? this[0] : null;
    }
}
