// Stand-in for the Telerik UI for WPF library.
using System.Collections.Generic;
using System.Linq;
namespace Telerik.Windows.Documents.Model
{
    public class DocumentElementCollection<T> : IEnumerable<T> where T : DocumentElement
    {
        private readonly DocumentElement _owner;

        public DocumentElementCollection(DocumentElement owner)
        {
            _owner = owner;
        }

        public int Count => _owner.Children.OfType<T>().Count();

        public void Add(T item) => _owner.Children.Add(item);

        public bool Remove(T item) => _owner.Children.Remove(item);

        public T[] ToArray() => _owner.Children.OfType<T>().ToArray();

        public IEnumerator<T> GetEnumerator() => _owner.Children.OfType<T>().GetEnumerator();

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
