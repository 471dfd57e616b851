// Stand-in for the Telerik UI for WPF library.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Controls;
using Telerik.Windows.Data;
namespace Telerik.Windows.Controls
{
    /// <summary>Grid whose Items can be grouped; groups can be expanded or collapsed.</summary>
    public class RadGridView : ItemsControl
    {
        private readonly HashSet<IGroup> _expanded = new HashSet<IGroup>();

        public new GridViewItemCollection Items => new GridViewItemCollection(base.Items);

        public event EventHandler DataLoaded;

        public void ExpandGroup(IGroup group) => _expanded.Add(group);

        public void CollapseGroup(IGroup group) => _expanded.Remove(group);

        public bool IsExpanded(IGroup group) => _expanded.Contains(group);

        protected override void OnItemsSourceChanged(System.Collections.IEnumerable oldValue, System.Collections.IEnumerable newValue)
        {
            base.OnItemsSourceChanged(oldValue, newValue);
            DataLoaded?.Invoke(this, EventArgs.Empty);
        }
    }

    /// <summary>The grid's items with the groups built over them.</summary>
    public class GridViewItemCollection
    {
        private readonly ItemCollection _items;

        public GridViewItemCollection(ItemCollection items)
        {
            _items = items;
        }

        public ReadOnlyObservableCollection<IGroup> Groups => new ReadOnlyObservableCollection<IGroup>(new ObservableCollection<IGroup>());

        public int Count => _items.Count;
    }
}
