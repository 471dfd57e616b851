/*
 * Applies a layout diff in place and returns the same root object. The tree is first flattened
 * into an Id index that every step reads and updates; then adds, shifts, removals, property
 * changes and type changes run in that order, so later steps can target items added earlier.
 * Containers get new Items arrays rebuilt from lists, while item objects are shared between index
 * and tree, so edits made through the index reach the tree. Adds whose parent can't be found are
 * gathered into a new container placed in the root's first child grid.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Valnonex.Common;
using Valnonex.Common.Json;
using Valnonex.Pandora.Contracts;
using Valnonex.Pandora.Contracts.ContentWidget.Layout;

namespace Valnonex.Pandora.BizLogic.ContentWidget
{
    public static class LayoutDiffMerge
    {
        public static LayoutItem ApplyDiff(LayoutItem originalLayout, DiffLayoutInfo diff)
        {
            var decomposedLayout = LayoutDecomposer.DecomposeLayout(originalLayout);

            ApplyAdds(diff.Adds, decomposedLayout);
            ApplyShifts(diff.Shifts, decomposedLayout);
            ApplyRemovals(diff.Removals, decomposedLayout);
            ApplyModifications(diff.ModifiedControls, decomposedLayout);
            ApplyTypeChanges(diff.TypeChanges, decomposedLayout);

            return originalLayout;
        }

        /// <summary>
        /// The string is deserialized as DiffLayoutInfo with FromJson before the diff is applied.
        /// </summary>
        public static LayoutItem ApplyDiff(LayoutItem originalLayout, string diff) => ApplyDiff(originalLayout, diff.FromJson<DiffLayoutInfo>());

        /// <summary>
        /// Merges properties by name: names already present get the new value, new names are
        /// appended, and properties absent from the diff are kept. Ids not in the index are
        /// skipped.
        /// </summary>
        private static void ApplyModifications(LayoutItemBase[] modified, IDictionary<Guid, LayoutElementInfo> decomposedLayout)
        {
            if (modified == null)
            {
                return;
            }

            foreach (var item in modified)
            {
                var itemInfo = GetItemInfo(item.Id, decomposedLayout);
                if (itemInfo == null)
                {
                    continue;
                }

                var toModify = itemInfo.Item;
                var existingProps = toModify.Properties.ToList();

                foreach (var itemProperty in item.Properties)
                {
                    // If several existing properties share a name, only the first one is updated.
                    var existingProp = existingProps.FirstOrDefault(p => p.Name == itemProperty.Name);
                    if (existingProp == null)
                    {
                        existingProps.Add(new LayoutItemProperty(itemProperty.Name, itemProperty.Value));
                    }
                    else
                    {
                        existingProp.Value = itemProperty.Value;
                    }
                }

                toModify.Properties = existingProps.ToArray();
            }
        }

        /// <summary>
        /// Moves items, either reordering them inside their current parent or moving them to
        /// another parent. Ids not in the index are skipped.
        /// </summary>
        private static void ApplyShifts(DiffLayoutShift[] shifts, IDictionary<Guid, LayoutElementInfo> decomposedLayout)
        {
            if (shifts == null)
            {
                return;
            }

            foreach (var shift in shifts)
            {
                var itemInfo = GetItemInfo(shift.Id, decomposedLayout);
                if (itemInfo == null)
                {
                    continue;
                }

                if (shift.ParentId == itemInfo.ParentId)
                {
                    var container = GetItemInfoOrFail(shift.ParentId, decomposedLayout).Item;

                    var childList = container.Items.ToList();
                    // Position comes from SiblingLeft: 0 when it is Guid.Empty, right after it
                    // when it is found, otherwise NewPosition clamped to the list size.
                    var index = GetNextItemPosition(shift.SiblingLeft, childList, shift.NewPosition);

                    // The index was computed while the item was still in the list, and removing it
                    // shifts later items down by one. Example: [A,B,C] with A after C gives index
                    // 3; A is at 0, so index becomes 2, and after removal [B,C] the insert gives
                    // [B,C,A].
                    if (index > childList.IndexOf(itemInfo.Item))
                    {
                        index--;
                    }

                    childList.Remove(itemInfo.Item);
                    childList.Insert(index, itemInfo.Item);
                    container.Items = childList.ToArray();
                }
                else
                {
                    var oldContainer = GetItemInfoOrFail(itemInfo.ParentId, decomposedLayout).Item;
                    var tContainer = GetItemInfoOrFail(shift.ParentId, decomposedLayout).Item;

                    var targetChildList = (tContainer.Items ?? Array.Empty<LayoutItem>()).ToList();
                    var oldContainerChildList = oldContainer.Items.ToList();
                    // When the right sibling exists in the target, its index is the fallback
                    // position; otherwise NewPosition - 1 is used. SiblingLeft still takes
                    // priority in GetNextItemPosition.
                    var sibling = targetChildList.FirstOrDefault(item => item.Id == shift.SiblingRight);

                    var index = GetNextItemPosition(
                        shift.SiblingLeft,
                        targetChildList,
                        sibling == null ? shift.NewPosition - 1 : targetChildList.IndexOf(sibling));

                    oldContainerChildList.Remove(itemInfo.Item);
                    // No index correction is needed here because the item was never in the target
                    // list.
                    targetChildList.Insert(index, itemInfo.Item);
                    tContainer.Items = targetChildList.ToArray();
                    oldContainer.Items = oldContainerChildList.ToArray();
                }
            }
        }

        /// <summary>
        /// Resolves an insertion index. Guid.Empty means the start; a known sibling Id means right
        /// after it; otherwise defaultPosition is used, capped at Count (Count 3, default 5 gives
        /// 3). A negative default, the parameter's default value, throws PandoraException
        /// "MissingItem".
        /// </summary>
        private static int GetNextItemPosition(Guid id, IList<LayoutItem> items, int defaultPosition = -1)
        {
            switch (id)
            {
                case var _ when id == Guid.Empty:
                    return 0;
                case var _ when items.FirstOrDefault(item => item.Id == id) is {} leftSibling:
                    return items.IndexOf(leftSibling) + 1;
                case var _ :
                    if (defaultPosition < 0)
                    {
                        throw new PandoraException("MissingItem", "Incompatible layouts, item position can't be determined. Missing item: {0}", id);
                    }

                    return defaultPosition > items.Count ? items.Count : defaultPosition;
            }
        }

        /// <summary>
        /// Runs until every add is consumed. Each AddItem call removes its own add, plus any parent
        /// adds it applies recursively, so the loop shrinks on every pass.
        /// </summary>
        private static void ApplyAdds(DiffLayoutAdd[] adds, IDictionary<Guid, LayoutElementInfo> decomposedLayout)
        {
            if (adds == null)
            {
                return;
            }

            var orphans = new List<LayoutItem>(0);

            //cache the list, so we do not apply one and the same add multiple times
            var addsList = adds.ToList();

            while (addsList.Count > 0)
            {
                // Orphans from all adds are collected and appended together in one container after
                // the loop.
                AddItem(decomposedLayout, addsList, addsList[0].Item.Id, out var orphansFound);
                orphans.AddRange(orphansFound);
            }

            if (orphans.Count > 0)
            {
                AppendOrphans(decomposedLayout, orphans);
            }
        }

        /// <summary>
        /// Wraps the orphans in a new container and appends it to the grid under the root, then
        /// registers both the orphans and the container in the index.
        /// </summary>
        private static void AppendOrphans(IDictionary<Guid, LayoutElementInfo> decomposedLayout, List<LayoutItem> orphans)
        {
            var orphansContainer = new LayoutItem
            {
                ControlName = "mx-layout-container",
                Id = Guid.NewGuid(),
                IsSystem = false,
                Items = orphans.ToArray(),
                Name = "orphans-container-000",
                Type = 1
            };

            orphans.ForEach(i => decomposedLayout.Add(i.Id, new LayoutElementInfo {ParentId = orphansContainer.Id, Item = i}));
            // The root is the entry whose parent is Guid.Empty; the grid is the first entry found
            // whose parent is the root.
            var baseId = decomposedLayout.First(li => li.Value.ParentId == Guid.Empty).Key;
            var baseGrid = decomposedLayout.First(li => li.Value.ParentId == baseId).Value.Item;

            //find an empty row in the umbrella container
            var baseChildren = (baseGrid.Items ?? Array.Empty<LayoutItem>()).ToList();
            // Of the grid children in column offsetX 0, takes the one with the largest offsetY and
            // places the container just below it. Example: offsetY 4 and sizeY 2 give offsetY 6;
            // with no such child it starts at 0.
            var lastItem = baseChildren.Where(i => i.Properties.GetIntProperty("offsetX", 0) == 0).OrderBy(i => i.Properties.GetIntProperty("offsetY", 0)).LastOrDefault();
            var orphansYOffset = 0;
            if (lastItem != null)
            {
                orphansYOffset = lastItem.Properties.GetIntProperty("offsetY", 0) + lastItem.Properties.GetIntProperty("sizeY", 1);
            }

            // The container is 10 wide and one row tall per orphan.
            orphansContainer.Properties =
                new[]
                {
                    new LayoutItemProperty("sizeX", 10), new LayoutItemProperty("sizeY", orphans.Count),
                    new LayoutItemProperty("offsetX", 0), new LayoutItemProperty("offsetY", orphansYOffset)
                };

            baseChildren.Add(orphansContainer);
            baseGrid.Items = baseChildren.ToArray();
            decomposedLayout.Add(orphansContainer.Id, new LayoutElementInfo {Item = orphansContainer, ParentId = baseGrid.Id});
        }

        /// <summary>
        /// Applies one add. If its parent container is itself a pending add, that add is applied
        /// first so the parent already holds its place in the tree; orphans found along the way are
        /// passed up.
        /// </summary>
        private static void AddItem(
            IDictionary<Guid, LayoutElementInfo> originalLayout,
            ICollection<DiffLayoutAdd> addsList,
            Guid itemId,
            out List<LayoutItem> orphans)
        {
            orphans = new List<LayoutItem>();
            var add = addsList.First(a => a.Item.Id == itemId);
            var parentContainer = addsList.FirstOrDefault(a => a.Item.Id == add.ParentContainer);
            if (parentContainer != null)
            {
                //if we found a diff add - apply it prior to adding this entry
                AddItem(originalLayout, addsList, add.ParentContainer, out var orphansFound);
                orphans.AddRange(orphansFound);
            }

            // The parent is the pending add's item if there is one, else the indexed item, else
            // null, which makes the item an orphan.
            var container = parentContainer?.Item ?? GetItemInfoOrFail(add.ParentContainer, originalLayout)?.Item;
            if (container == null)
            {
                orphans.Add(add.Item);
            }
            else
            {
                var childrenList = (container.Items ?? Array.Empty<LayoutItem>()).ToList();
                var pos = GetNextItemPosition(add.SiblingLeft, childrenList, add.Position);
                childrenList.Insert(pos, add.Item);
                container.Items = childrenList.ToArray();
                // Registering the new item lets later shifts, removals and modifications in the
                // same diff find it.
                originalLayout.Add(itemId, new LayoutElementInfo {ParentId = container.Id, Item = add.Item});
            }

            // Removing the add keeps the outer loop and any later recursion from applying it
            // twice.
            addsList.Remove(add);
        }

        /// <summary>
        /// Detaches each listed item from its parent's Items; Ids not in the index are skipped.
        /// </summary>
        private static void ApplyRemovals(DiffLayoutRemoval[] removals, IDictionary<Guid, LayoutElementInfo> decomposedLayout)
        {
            if (removals == null)
            {
                return;
            }

            foreach (var removal in removals)
            {
                var layoutInfo = GetItemInfoOrFail(removal.Id, decomposedLayout);
                if (layoutInfo == null)
                {
                    continue;
                }

                var parentContainer = GetItemInfoOrFail(layoutInfo.ParentId, decomposedLayout).Item;
                var children = parentContainer.Items.ToList();
                children.Remove(layoutInfo.Item);
                parentContainer.Items = children.ToArray();
            }
        }

        /// <summary>
        /// Sets the new Type value on each listed item; unknown Ids are skipped.
        /// </summary>
        private static void ApplyTypeChanges(Dictionary<Guid, int> typeChanges, IDictionary<Guid, LayoutElementInfo> decomposedLayout)
        {
            if (typeChanges == null)
            {
                return;
            }

            foreach (var typeChange in typeChanges)
            {
                var item = GetItemInfoOrFail(typeChange.Key, decomposedLayout)?.Item;
                if (item == null)
                {
                    continue;
                }

                item.Type = typeChange.Value;
            }
        }

        private static LayoutElementInfo GetItemInfo(Guid id, IDictionary<Guid, LayoutElementInfo> layoutElements) =>
            layoutElements.TryGetValue(id, out var itemInfo) ? itemInfo : null;

        /// <summary>
        /// Returns null when the Id is missing, the same as GetItemInfo.
        /// </summary>
        private static LayoutElementInfo GetItemInfoOrFail(Guid id, IDictionary<Guid, LayoutElementInfo> layoutElements) =>
            layoutElements.TryGetValue(id, out var itemInfo) ? itemInfo : null;

        /// <summary>
        /// Returns the first property with the given name if its Value is a boxed int; otherwise it
        /// returns the default, including for a null collection or a value stored as a string.
        /// </summary>
        internal static int GetIntProperty(this IEnumerable<LayoutItemProperty> properties, string name, int defaultValue) =>
            properties?.FirstOrDefault(p => p.Name == name)?.Value is int value ? value : defaultValue;
    }
}
