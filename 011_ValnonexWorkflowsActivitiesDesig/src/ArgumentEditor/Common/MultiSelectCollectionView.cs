using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;

namespace Valnonex.Workflows.Activities.Design.ArgumentEditor.Common
{
    /// <summary>
    /// Item list of a multi-select view together with the selected items. ItemAdded and
    /// ItemRemoved report each item that enters or leaves the selection.
    /// </summary>
    public class MultiSelectCollectionView<T> : ObservableCollection<T>
    {
        public MultiSelectCollectionView(IList<T> items)
            : base(items ?? new List<T>())
        {
            SelectedItems = new ObservableCollection<T>();
            SelectedItems.CollectionChanged += OnSelectedItemsChanged;
        }

        public ObservableCollection<T> SelectedItems { get; }

        public event EventHandler<object> ItemAdded;

        public event EventHandler<object> ItemRemoved;

        private void OnSelectedItemsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.OldItems != null)
                foreach (object item in e.OldItems)
                    ItemRemoved?.Invoke(this, item);
            if (e.NewItems != null)
                foreach (object item in e.NewItems)
                    ItemAdded?.Invoke(this, item);
        }
    }
}
