/*
 * Checks that MultiSelectCollectionView reports selection changes through ItemAdded and
 * ItemRemoved one item at a time, in the order they happen. Meanwhile its item count stays that of
 * the source list.
 */
using System.Collections.Generic;
using Valnonex.Workflows.Activities.Design.ArgumentEditor.Common;
using Xunit;

namespace Valnonex.Tests.Part011
{
    public class MultiSelectCollectionViewTests
    {
        [Fact]
        public void Selection_changes_are_reported_item_by_item()
        {
            var view = new MultiSelectCollectionView<string>(new List<string> { "A", "B", "C" });
            var added = new List<object>();
            var removed = new List<object>();
            view.ItemAdded += (sender, item) => added.Add(item);
            view.ItemRemoved += (sender, item) => removed.Add(item);

            view.SelectedItems.Add("A");
            view.SelectedItems.Add("C");
            view.SelectedItems.Remove("A");

            Assert.Equal(new object[] { "A", "C" }, added);
            Assert.Equal(new object[] { "A" }, removed);
            Assert.Equal(new[] { "C" }, view.SelectedItems);
            // Selection does not change the view's own items: all three remain.
            Assert.Equal(3, view.Count);
        }

        [Fact]
        public void A_null_item_list_gives_an_empty_view()
        {
            // A null source is accepted and treated like an empty list.
            var view = new MultiSelectCollectionView<string>(null);

            Assert.Empty(view);
            Assert.Empty(view.SelectedItems);
        }
    }
}
