/*
 * Keeps a ListView's multiple selection and a bindable IList in step in both directions. When the
 * user changes the selection, the change is applied item by item to the bound list. When a new
 * list is assigned to the property, it replaces the view's selection. The shared _updating flag
 * stops each direction from echoing back into the other.
 */
using System.Collections;
using System.Windows;
using System.Windows.Controls;

namespace Valnonex.Workflows.Activities.Design.ArgumentEditor.Controls
{
    /// <summary>
    /// List view whose selection can be bound two-way as a list, since ListView.SelectedItems
    /// is read-only.
    /// </summary>
    public class MultipleSelectionListView : ListView
    {
        public static readonly DependencyProperty BindableSelectedItemsProperty =
            DependencyProperty.Register(nameof(BindableSelectedItems), typeof(IList), typeof(MultipleSelectionListView),
                                        new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnBindableSelectedItemsChanged));

        /// <summary>
        /// This flag is true while one side is being copied into the other. The re-entrant
        /// SelectionChanged or property callback then returns early instead of looping.
        /// </summary>
        private bool _updating;

        public IList BindableSelectedItems
        {
            get => (IList)GetValue(BindableSelectedItemsProperty);
            set => SetValue(BindableSelectedItemsProperty, value);
        }

        protected override void OnSelectionChanged(SelectionChangedEventArgs e)
        {
            base.OnSelectionChanged(e);
            if (_updating || BindableSelectedItems == null)
                return;

            _updating = true;
            foreach (object removed in e.RemovedItems)
                BindableSelectedItems.Remove(removed);
            foreach (object added in e.AddedItems)
                if (!BindableSelectedItems.Contains(added))
                    BindableSelectedItems.Add(added);
            _updating = false;
        }

        private static void OnBindableSelectedItemsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var listView = (MultipleSelectionListView)d;
            // This callback runs only when a different list instance is assigned, not when the
            // bound list is edited in place. In Single mode the list is never pushed into
            // SelectedItems.
            if (listView._updating || listView.SelectionMode == SelectionMode.Single)
                return;

            listView._updating = true;
            listView.SelectedItems.Clear();
            if (e.NewValue is IList items)
                foreach (object item in items)
                    listView.SelectedItems.Add(item);
            listView._updating = false;
        }
    }
}
