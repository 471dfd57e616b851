/*
 * Types describing differences in a layout and in its data model extensions. DiffLayoutInfo
 * gathers added, removed, shifted and modified layout items, plus type changes keyed by item id.
 * Each add, removal and shift is its own small class. The data model diff classes implement the
 * IObjectChange and IObjectDiff contracts.
 */
using Valnonex.Pandora.Contracts.ObjectsDiff;
using System;
using System.Collections.Generic;

namespace Valnonex.Pandora.Contracts.ContentWidget.Layout
{
    /// <summary>
    /// Carries added items of T, modified entries as nested string-keyed dictionaries, and removed
    /// entries by string key.
    /// </summary>
    public class DiffDataModelExtentionChange<T> : IObjectChange<T>
    {
        public T[] Added { get; set; }
        public Dictionary<string, Dictionary<string, object>> Modified { get; set; }

        public string[] Removed { get; set; }
    }

    public class DiffDataModelExtentionInfo : IObjectDiff
    {
        public bool HasChanges { get; set; }
        public Dictionary<string,object> Changes { get; set; }
    }

    public class DiffLayoutAdd
    {
        public LayoutItem Item { get; set; }

        public Guid ParentContainer { get; set; }
        public int Position { get; set; }
        public Guid SiblingLeft { get; set; }
    }


    public class DiffLayoutInfo
    {
        public DiffLayoutInfo()
        {
        }

        /// <summary>
        /// Stores the arrays and dictionary as given, without copying them.
        /// </summary>
        public DiffLayoutInfo(DiffLayoutAdd[] adds,
            DiffLayoutRemoval[] removals,
            DiffLayoutShift[] shifts,
            LayoutItemBase[] modifiedControls,
            Dictionary<Guid, int> typeChanges)
        {
            this.Adds = adds;
            this.Removals = removals;
            this.Shifts = shifts;
            this.ModifiedControls = modifiedControls;
            this.TypeChanges = typeChanges;
        }

        public DiffLayoutAdd[] Adds { get; set; }

        public Dictionary<Guid, int> TypeChanges { get; set; }

        public DiffLayoutRemoval[] Removals { get; set; }
        public DiffLayoutShift[] Shifts { get; set; }
        public LayoutItemBase[] ModifiedControls { get; set; }

        /// <summary>
        /// A null collection and an empty one both count as no change. The final &amp;&amp; binds
        /// tighter than ||, so TypeChanges is checked the same way as the others.
        /// </summary>
        public bool HasChanges
        {
            get
            {
                return (Adds != null && Adds.Length > 0)
                       || (Removals != null && Removals.Length > 0)
                       || (Shifts != null && Shifts.Length > 0)
                       || (ModifiedControls != null && ModifiedControls.Length > 0)
                       || TypeChanges != null && TypeChanges.Count > 0;
            }
        }

        /// <summary>
        /// Returns a fresh instance on each read, with empty arrays and a new empty dictionary.
        /// HasChanges is therefore false, and changing one result's dictionary leaves other results
        /// alone.
        /// </summary>
        public static DiffLayoutInfo EmptyDiff =>
            new DiffLayoutInfo(
                adds: Array.Empty<DiffLayoutAdd>(),
                removals: Array.Empty<DiffLayoutRemoval>(),
                shifts: Array.Empty<DiffLayoutShift>(),
                modifiedControls: Array.Empty<LayoutItemBase>(),
                typeChanges: new Dictionary<Guid, int>(0));
    }

    /// <summary>
    /// The only constructor takes the id, so every removal is created with one.
    /// </summary>
    public class DiffLayoutRemoval
    {
        public DiffLayoutRemoval(Guid id)
        {
            Id = id;
        }

        public Guid Id { get; set; }
    }

    public class DiffLayoutShift
    {
        public Guid Id { get; set; }
        public int NewPosition { get; set; }
        public Guid SiblingRight { get; set; }
        public Guid SiblingLeft { get; set; }
        public Guid ParentId { get; set; }
    }

    public class LayoutElementInfo
    {
        public Guid ParentId;
        public LayoutItem Item;
    }
}
