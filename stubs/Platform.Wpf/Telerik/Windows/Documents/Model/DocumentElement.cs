// Stand-in for the Telerik UI for WPF library.
using System.Collections.Generic;
using System.Linq;
namespace Telerik.Windows.Documents.Model
{
    public abstract class DocumentElement
    {
        public DocumentElement Parent { get; set; }

        public DocumentElementCollection Children { get; }

        public string Tag { get; set; }

        protected DocumentElement()
        {
            Children = new DocumentElementCollection(this);
        }

        public IEnumerable<T> EnumerateChildrenOfType<T>() where T : DocumentElement
        {
            foreach (DocumentElement child in Children.ToList())
            {
                if (child is T match)
                    yield return match;
                foreach (T inner in child.EnumerateChildrenOfType<T>())
                    yield return inner;
            }
        }
    }
}
