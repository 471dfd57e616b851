/*
 * Turns a flat list of nodes, each naming its own key and its parent's key, into a forest of
 * parent and child links, with optional data on each node.
 */
namespace Valnonex.CUSTUtility.Core {
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Linq;

    public abstract class HierarchicalData {

        protected static string _toStringFormat = "{0}";
        /// <summary>
        /// Kept on the non-generic base, so one value is shared by every HierarchicalData&lt;T&gt;;
        /// null or empty assignments are ignored.
        /// </summary>
        public static string ToStringFormat {
            get { return _toStringFormat; }
            set { if (!string.IsNullOrEmpty(value)) _toStringFormat = value; }
        }
    }

    public sealed class HierarchicalData<T> : HierarchicalData {

        #region properties
        public string Key { get; private set; }
        public string ParentKey { get; private set; }
        public string Name { get; private set; }
        public HierarchicalData<T> Parent { get; private set; }
        public List<HierarchicalData<T>> Children { get; private set; }

        public T Data { get; set; }
        #endregion

        #region ctor
        public HierarchicalData(string key, string parentKey, string name) {
            Parent = null;
            Children = new List<HierarchicalData<T>>();
            Key = key;
            ParentKey = parentKey;
            Name = name;
        }
        public HierarchicalData(string key, string parentKey, string name, T data) {
            Parent = null;
            Children = new List<HierarchicalData<T>>();
            this.Key = key;
            this.ParentKey = parentKey;
            this.Name = name;
            this.Data = data;
        }
        #endregion

        #region overrides
        public override string ToString() {
            return Name;
        }

        /// <summary>
        /// Placeholders are {0} Name, {1} Key, {2} ParentKey, then one per extra column read from
        /// Data when it is a DataRow; otherwise extra columns are ignored. A null format falls back
        /// to "{0}". Example: "{0} ({1})" gives "Sales (S1)".
        /// </summary>
        public string ToString(string format, params string[] extraColumns) {
            var values = new List<string>() { Name, Key, ParentKey };
            if (Data is DataRow) values.AddRange(extraColumns.Select(col => (Data as DataRow).GetString(col)));
            return string.Format(format ?? "{0}", values.ToArray());
        }
        #endregion

        #region so long
        /// <summary>
        /// Passing a comparison sorts the caller's list in place by Name, so roots and siblings
        /// come out in name order. Keys go into a SortedList, so a duplicate or null key throws.
        /// Nodes with an empty or unknown ParentKey become roots, and Children lists are appended
        /// to, not cleared. Example: A(1), B(2, parent 1) and C(3, parent 9) give roots A and C,
        /// with B under A.
        /// </summary>
        public static List<HierarchicalData<T>> Build(List<HierarchicalData<T>> items, StringComparison? sortByNameColumn = null) {
            var tree = new List<HierarchicalData<T>>();
            var cache = new SortedList<string, HierarchicalData<T>>();
            if (sortByNameColumn.HasValue) items.Sort((a, b) => string.Compare(a.Name, b.Name, sortByNameColumn.Value));
            foreach (var item in items) cache.Add(item.Key, item);
            HierarchicalData<T> parent;
            foreach (var item in items) {
                if (!string.IsNullOrEmpty(item.ParentKey) && cache.TryGetValue(item.ParentKey, out parent)) {
                    item.Parent = parent;
                } else {
                    parent = null;
                }
                (parent == null ? tree : parent.Children).Add(item);
            }
            return tree;
        }
        #endregion
    }

}
