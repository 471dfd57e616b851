/*
 * Holds data used to sort records. SortableInst carries one record's identifiers, position and
 * labels, with a comparer that orders by Position, then Caption, then Internal. Each SortableDef
 * row maps a definition name to the strings naming where its position, caption, internal name and
 * collector values come from. The three static lists group such rows by use, and this code only
 * stores the strings.
 */
namespace Valnonex.CUSTUtility.Core.Convenience
{
    using System;
    using System.Collections.Generic;

    public class SortableInst
    {
        public Guid ObjectId;
        public Guid FragmentId;
        public Guid CollectorFragmentId;
        public int  CollectorGroup;
        public int Position;
        public string Caption;
        public string Internal;

        static Comparer _instance;

        /// <summary>
        /// Created on first access and reused; the comparer holds no state, so an extra instance
        /// from concurrent first calls behaves the same.
        /// </summary>
        public static Comparer ComparerInstance
        {
            get => _instance ?? (_instance = new Comparer());
        }

        public class Comparer : IComparer<SortableInst>
        {
            public int Compare(SortableInst x, SortableInst y)
            {
                // A null on either side counts as equal to the other item.
                if (x == null || y == null) return 0;

                int c = x.Position.CompareTo(y.Position);

                // Ties fall through in order: equal positions 3 and 3 compare captions ignoring
                // case, so Alpha sorts before beta, and only if those also match does Internal
                // decide.
                if (c == 0) c = string.Compare(x.Caption,  y.Caption,  StringComparison.OrdinalIgnoreCase);
                if (c == 0) c = string.Compare(x.Internal, y.Internal, StringComparison.OrdinalIgnoreCase);

                return c;
            }
        }
    }

    public class SortableDef
    {
        public string Definition;
        public string Position;
        public string Caption;
        public string Internal;
        public string Collector;
        public string CollectorGroup;

        public static List<SortableDef> QueryColumns = new List<SortableDef>()
        {
            new SortableDef() { Definition = "PDRDataQueryClassColumn",     Position = "Position",       Caption = "ISNULL(Title,Name)", Internal = "Expression" },
            new SortableDef() { Definition = "SPSContentClassGridLayoutColumn",   Position = "ColumnPosition", Caption = "DisplayColumnName", Internal = "InternalColumnName" }
        };
        public static List<SortableDef> NavHierarchy = new List<SortableDef>()
        {
            new SortableDef() { Definition = "PDRNavigationItemClassBase", Position = "Position", Caption = "ISNULL(Title,Name)", Internal = "Name",         Collector = "Parent" },
            new SortableDef() { Definition = "SPSContentClassTabulator",   Position = "Sort",     Caption = "T(SPSActionClassBase).Name", Internal = "T(SPSActionClassBase).InternalName", Collector = "Parent" }
        };
        public static List<SortableDef> DialogPages = new List<SortableDef>()
        {
            new SortableDef() { Definition = "PDRContentWidgetTemplateView", Position = "Position", Collector = "Template", CollectorGroup = "Type",        Caption = "Title", Internal = "Key" },
            new SortableDef() { Definition = "SPSContentClassObjectDialogTab",      Position = "Position", Collector = "ObjectType", CollectorGroup = "ObjectsType", Caption = "Name",  Internal = "Name" }
        };
    }
}
