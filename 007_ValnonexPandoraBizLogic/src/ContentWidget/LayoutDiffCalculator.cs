/*
 * Computes the changes that turn one layout tree into another with the same root id: removed
 * items, property and type changes on kept items, added items, and items moved between or within
 * containers. LayoutDecomposer flattens both trees into maps from item id to element info, which
 * holds the item and its parent id, and every comparison works on those maps. Results gather in
 * instance lists that each public call resets and then packs into a DiffLayoutInfo. Removals are
 * found first because the property and shift passes skip removed ids.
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
    public class LayoutDiffCalculator
    {
        /// <summary>
        /// Result lists are instance state, so calls on one instance share them and InitDiffsFields
        /// must run before each diff.
        /// </summary>
        private List<DiffLayoutAdd> _adds;
        private List<DiffLayoutRemoval> _removals;
        private List<DiffLayoutShift> _shifts;
        /// <summary>
        /// Maps an item id to its new type value, filled only for items present in both layouts.
        /// </summary>
        private Dictionary<Guid, int> _typeChanges;
        /// <summary>
        /// Each entry carries an item id plus only the properties that changed, were removed (null
        /// value) or were added.
        /// </summary>
        private List<LayoutItemBase> _modifiedControls;

        /// <summary>
        /// Copies the lists into arrays on each read; the type-change dictionary is passed through
        /// as it is.
        /// </summary>
        private DiffLayoutInfo DiffInfo
        {
            get
            {
                return new DiffLayoutInfo(_adds.ToArray(), _removals.ToArray(),
                    _shifts.ToArray(), _modifiedControls.ToArray(), _typeChanges);
            }
        }

        private void InitDiffsFields()
        {
            _adds = new List<DiffLayoutAdd>();
            _removals = new List<DiffLayoutRemoval>();
            _shifts = new List<DiffLayoutShift>();
            _modifiedControls = new List<LayoutItemBase>();
            _typeChanges = new Dictionary<Guid, int>();
        }

        /// <summary>
        ///     Calculates sequence of changes to build new layout from original one
        /// </summary>
        /// <param name="originalLayout">initial layout from which we build</param>
        /// <param name="currentLayout">result layout to be</param>
        public DiffLayoutInfo CalculateDiff(LayoutItem originalLayout, LayoutItem currentLayout)
        {
            // Validation runs before the reset, so a rejected call throws before any result list
            // is touched.
            ValidateComparedLayouts(originalLayout, currentLayout);
            InitDiffsFields();
            GetContainerDiff(originalLayout, currentLayout);
            return DiffInfo;
        }

        /// <summary>
        /// Does the same as CalculateDiff with the same null and id checks, but skips
        /// LayoutValidator on both layouts.
        /// </summary>
        public DiffLayoutInfo CalculateNonVisualDiff(LayoutItem originalLayout, LayoutItem currentLayout)
        {
            if (originalLayout == null || currentLayout == null)
                throw new PandoraException("LayoutIsNull",
                    "Can't compare if any of the compared layouts is null");
            if (originalLayout.Id != currentLayout.Id)
                throw new PandoraException("LayoutIdsDiffer",
                    "Layouts comparison is not possible. Incompatible layouts. Layout ids differ");
            InitDiffsFields();
            GetContainerDiff(originalLayout, currentLayout);
            return DiffInfo;
        }

        private static void ValidateComparedLayouts(LayoutItem originalLayout, LayoutItem currentLayout)
        {
            if (originalLayout == null || currentLayout == null)
                throw new PandoraException("LayoutIsNull",
                    "Can't compare if any of the compared layouts is null");
            if (originalLayout.Id != currentLayout.Id)
                throw new PandoraException("LayoutIdsDiffer",
                    "Layouts comparison is not possible. Incompatible layouts. Layout ids differ");
            LayoutValidator.ValidateLayout(originalLayout);
            LayoutValidator.ValidateLayout(currentLayout);
        }

        /// <summary>
        /// The order matters: removals must be known before the property loop and the shift pass,
        /// which both filter on _removals.
        /// </summary>
        private void GetContainerDiff(LayoutItem originalLayout, LayoutItem currentLayout)
        {
            var decomposedOriginal = LayoutDecomposer.DecomposeLayout(originalLayout);
            var decomposedCurrent = LayoutDecomposer.DecomposeLayout(currentLayout);
            FillDiffRemovals(decomposedOriginal, decomposedCurrent);
            // Items kept after removal also exist in the current map, so the indexer below cannot
            // miss.
            var withoutRemovals = decomposedOriginal
                .Where(i => _removals.TrueForAll(r => r.Id != i.Key));

            foreach (var item in withoutRemovals)
            {
                var itemToCompare = decomposedCurrent[item.Key].Item;
                GetPropertiesDiff(item.Value.Item.Properties, itemToCompare.Properties, item.Key);
                // Each key is visited once, so Add never meets a duplicate key here.
                if (item.Value.Item.Type != itemToCompare.Type) _typeChanges.Add(item.Key, itemToCompare.Type);
            }
            FillDiffAdds(decomposedCurrent, decomposedOriginal);
            FillDiffShifts(decomposedCurrent, decomposedOriginal);
        }

        /// <summary>
        /// Works in two passes. First it records moves of kept items to a different parent and
        /// gathers every current parent id. Then it records reorderings inside each parent that
        /// also existed in the original.
        /// </summary>
        private void FillDiffShifts(IDictionary<Guid, LayoutElementInfo> decomposedCurrent,
            IDictionary<Guid, LayoutElementInfo> decomposedOriginal)
        {
            var parentIds = new List<Guid>();
            // The root has an empty parent id and is skipped, since it cannot move.
            foreach (var item in decomposedCurrent.Where(c => decomposedOriginal.ContainsKey(c.Key) &&
                                                               c.Value.ParentId != Guid.Empty &&
                                                               _removals.TrueForAll(r => r.Id != c.Key)))
            {
                if (_shifts.Exists(s => s.Id == item.Key))
                    return;
                var parentId = item.Value.ParentId;
                if (!parentIds.Contains(parentId))
                    parentIds.Add(parentId);
                // The target parent is looked up in the current map, so positions and siblings
                // describe the new container.
                if (decomposedOriginal[item.Key].ParentId != parentId)
                {
                    AddShiftToAnotherContainer(item.Value.Item, decomposedCurrent[parentId].Item);
                }
            }

            foreach (var container in parentIds.Where(decomposedOriginal.ContainsKey))
            {
                var originalItems = decomposedOriginal[container].Item.Items;
                var currentItems = decomposedCurrent[container].Item.Items;
                // A container with fewer than two children on either side cannot be reordered, so
                // it is not compared.
                if (originalItems != null && originalItems.Length > 1 && currentItems.Length > 1)
                {
                    AddShiftsWithinContainer(originalItems, currentItems, container);
                }
            }
        }

        /// <summary>
        /// Compares only children present in both versions of this container. Added items, removed
        /// items and items moved in from elsewhere are left out, so positions and siblings are
        /// counted over that shared list.
        /// </summary>
        private void AddShiftsWithinContainer(IEnumerable<LayoutItem> originalItems,
            IEnumerable<LayoutItem> currentItems, Guid parentId)
        {
            // Items already shifted to another container are dropped here, so they are not
            // reported twice.
            var originalOrder = originalItems
                .Select(i => i.Id)
                .Where(i => _removals.TrueForAll(r => r.Id != i) && _shifts.TrueForAll(s => s.Id != i))
                .ToList();
            var changedItems = currentItems
                .Where(i => originalOrder.Contains(i.Id))
                .ToList();

            for (int i = 0; i < changedItems.Count; i++)
            {
                Guid id;
                var sameItemPosition = originalOrder.IndexOf(changedItems[i].Id);
                // An item whose index matches its index in the original order is taken as unmoved.
                if (i == sameItemPosition) continue;

                var prevItemId = i == 0
                    ? Guid.Empty
                    : changedItems[i - 1].Id;

                var nextItemId = i < changedItems.Count - 1
                    ? changedItems[i + 1].Id
                    : Guid.Empty;
                id = changedItems[i].Id;
                // Example: original [A,B,C], current [B,C,A]. At i=0, B is shifted to position 1
                // with right sibling C. At i=1, C is skipped because it is already B's sibling. At
                // i=2, A is shifted to position 3 with left sibling C.
                var itemAlreadyShifted = _shifts.Exists(s => s.SiblingLeft == id || s.SiblingRight == id);
                if (itemAlreadyShifted) continue;

                // NewPosition is 1-based, and an empty Guid marks a missing neighbour at either
                // end.
                _shifts.Add(new DiffLayoutShift
                {
                    Id = id,
                    NewPosition = i + 1,
                    SiblingLeft = prevItemId,
                    SiblingRight = nextItemId,
                    ParentId = parentId
                });
            }
        }

        private void AddShiftToAnotherContainer(LayoutItem item, LayoutItem parentItem)
        {
            // A slot shift records only its new parent, with no position or siblings.
            if (item.Type == (int)LayoutItemType.Slot)
            {
                _shifts.Add(new DiffLayoutShift {Id = item.Id, ParentId = parentItem.Id});
                return;
            }
            // Siblings here come from the full current child list, including newly added items.
            var newIndex = Array.IndexOf(parentItem.Items, item);
            _shifts.Add(new DiffLayoutShift
            {
                Id = item.Id,
                NewPosition = newIndex + 1,
                SiblingLeft = newIndex == 0 ? Guid.Empty : parentItem.Items[newIndex - 1].Id,
                SiblingRight = newIndex < parentItem.Items.Length - 1
                    ? parentItem.Items[newIndex + 1].Id
                    : Guid.Empty,
                ParentId = parentItem.Id
            });
        }

        /// <summary>
        /// The root always exists in both maps, because the ids are checked first, so every added
        /// item has a parent in the current map.
        /// </summary>
        private void FillDiffAdds(IDictionary<Guid, LayoutElementInfo> decomposedCurrent,
            IDictionary<Guid, LayoutElementInfo> decomposedOriginal)
        {
            foreach (var item in decomposedCurrent
                .Where(c => !decomposedOriginal.ContainsKey(c.Key))
                .Select(i => i.Value))
            {
                var parent = decomposedCurrent[item.ParentId].Item;
                var newIndex = Array.IndexOf(parent.Items, item.Item);

                // The JSON round trip makes a separate copy whose children can be dropped. New
                // children are also missing from the original, so each gets its own add entry.
                var fullItem = item.Item.ToJson().FromJson<LayoutItem>();
                if (fullItem.Items != null && fullItem.Items.Length != 0)
                    fullItem.Items = null;
                // Position is 1-based, and only the left sibling is recorded; an empty Guid means
                // the item is first.
                _adds.Add(new DiffLayoutAdd
                {
                    Item = fullItem,
                    ParentContainer =  parent.Id,
                    Position = newIndex + 1,
                    SiblingLeft = newIndex == 0 ? Guid.Empty : parent.Items[newIndex - 1].Id
                });
            }
        }

        private void FillDiffRemovals(IDictionary<Guid, LayoutElementInfo> decomposedOriginal,
            IDictionary<Guid, LayoutElementInfo> decomposedCurrent)
        {
            foreach (var item in decomposedOriginal.Where(item => decomposedCurrent.Keys.All(id => id != item.Key)))
            {
                _removals.Add(new DiffLayoutRemoval(item.Key));
                var itemType = (LayoutItemType) item.Value.Item.Type;
                // A removed system slot, row or column throws unless its parent was already listed
                // as removed earlier in this loop, which means it was removed together with its
                // parent.
                if (item.Value.Item.IsSystem &&
                    _removals.TrueForAll(a => a.Id != item.Value.ParentId) &&
                    (itemType == LayoutItemType.Slot ||
                     itemType == LayoutItemType.Row ||
                     itemType == LayoutItemType.Column))
                    throw new PandoraException("ContainerIsRemoved",
                        "Layouts comparison is not possible. Incompatible layouts. Container with Id={0} had been removed",
                        item.Key);
            }
        }

        /// <summary>
        /// Properties are matched by name, and Array.Find takes the first match. Example: original
        /// {Color=red, Size=2} and current {Color=blue, Width=5} give Color=blue, Size=null and
        /// Width=5.
        /// </summary>
        private void GetPropertiesDiff(LayoutItemProperty[] originalProperties,
            LayoutItemProperty[] currentProperties, Guid itemId)
        {
            var differentProperties = new List<LayoutItemProperty>();
            var originals = originalProperties ?? Array.Empty<LayoutItemProperty>();
            var current = currentProperties ?? Array.Empty<LayoutItemProperty>();
            foreach (var originalProperty in originals)
            {
                //Check if layout managed to remove/add define to control during versions
                var missingProp = Array.Find(current, p => p.Name == originalProperty.Name);
                if (missingProp != null)
                {
                    // Values are compared as text with null read as empty, so a null and an empty
                    // string count as equal, and so do any two values with the same ToString.
                    var areEqual = (missingProp.Value ?? string.Empty).ToString() ==
                                   (originalProperty.Value ?? string.Empty).ToString();
                    if (!areEqual)
                        differentProperties.Add(new LayoutItemProperty(originalProperty.Name, missingProp.Value));
                }
                else
                {
                    // A null value marks a property that exists only in the original.
                    differentProperties.Add(new LayoutItemProperty(originalProperty.Name, null));
                }
            }

            var addedProperties = current
                .Where(property => Array.TrueForAll(originals, original => original.Name != property.Name));
            differentProperties.AddRange(addedProperties.Select(property => new LayoutItemProperty(property)));

            if (differentProperties.Count > 0)
            {
                // An item is listed only when at least one property differs.
                _modifiedControls.Add(new LayoutItemBase
                {
                    Id = itemId,
                    Properties = differentProperties.ToArray()
                });
            }
        }
    }
}
