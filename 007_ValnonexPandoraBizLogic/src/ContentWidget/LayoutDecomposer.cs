/*
 * Flattens a layout tree into a dictionary keyed by item Id, storing each item with the Id of its
 * parent; the root's parent is Guid.Empty. DecomposeLayout seeds a depth-first recursion that
 * records a node before visiting its children.
 */
using System;
using System.Collections.Generic;
using Valnonex.Pandora.Contracts;
using Valnonex.Pandora.Contracts.ContentWidget.Layout;

namespace Valnonex.Pandora.BizLogic.ContentWidget
{
    public static class LayoutDecomposer
    {
        public static Dictionary<Guid, LayoutElementInfo> DecomposeLayout(LayoutItem originalLayout)
        {
            var decomposedLayout = new Dictionary<Guid, LayoutElementInfo>();
            DecomposeLayoutItem(originalLayout, Guid.Empty, decomposedLayout);
            return decomposedLayout;
        }

        private static void DecomposeLayoutItem(
            LayoutItem layoutItem,
            Guid parentId,
            IDictionary<Guid, LayoutElementInfo> result)
        {
            // Dictionary.Add throws ArgumentException if two items in the tree share an Id.
            result.Add(layoutItem.Id, new LayoutElementInfo { Item = layoutItem, ParentId = parentId });
            if (layoutItem.Items == null)
            {
                return;
            }

            foreach (var item in layoutItem.Items)
            {
                DecomposeLayoutItem(item, layoutItem.Id, result);
            }
        }
    }
}
