using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Valnonex.Workflows.Activities.Design.ArgumentEditor.Common
{
    public static class CollectionExtensions
    {
        /// <summary>Adds the items in order; each raises its own change notification.</summary>
        public static void AddRange<T>(this ObservableCollection<T> collection, IEnumerable<T> items)
        {
            foreach (T item in items)
                collection.Add(item);
        }
    }
}
