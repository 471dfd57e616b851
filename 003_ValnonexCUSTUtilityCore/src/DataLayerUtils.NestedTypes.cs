/*
 * Supporting types for DataLayerUtils queries. They order object attributes so that a fixed set of
 * system attribute names comes first, name the ways objects can be loaded, and carry loaded data:
 * an object together with its display lookups, and a derived data column that keeps a link back to
 * its source column.
 */
using Newtonsoft.Json;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using talnerex.SPS.DataLayer;
using talnerex.SPS.DataLayer.Schema;
using talnerex.SPS.DataLayer.Schema.Internal;
using talnerex.SPS.Security;
using talnerex.SPS.Utility;

namespace Valnonex.CUSTUtility.Core
{
    public static partial class DataLayerUtils
    {
        #region attribute comparer

        /// <summary>
        /// The second argument of Obsolete makes any use of this class a compile error, not just a
        /// warning.
        /// </summary>
        [Obsolete("Please use ObjectAttributeNameComparer.Default", true)]
        public class DefaultAttributeComparer : IComparer<ObjectAttribute>
        {
            private string[] _fixedAttr = new string[] { "ID", "Timestamp", "Expression-ObjectID", "TypeID", "Name" };

            public int Compare(ObjectAttribute x, ObjectAttribute y)
            {
                // When both attributes are used in type attributes, the fixed list is ignored and
                // names sort alphabetically, ignoring case.
                if (x.IsUsedInTypeAttribute && y.IsUsedInTypeAttribute)
                    return string.Compare(x.Name, y.Name, StringComparison.OrdinalIgnoreCase);
                else
                {
                    int ix = _fixedAttr.IndexOf(x.Name, StringComparison.OrdinalIgnoreCase);
                    int iy = _fixedAttr.IndexOf(y.Name, StringComparison.OrdinalIgnoreCase);
                    // Names in the fixed list sort by their position in it and come before all
                    // other names. For example, "Name" against "ID" gives ix 4 and iy 0, so ID
                    // sorts first; "ID" against "Amount" gives -1, so ID still sorts first.
                    if (ix > -1 && iy > -1)
                        return ix.CompareTo(iy);
                    else if (ix > -1) return -1;
                    else if (iy > -1) return 1;
                    else return string.Compare(x.Name, y.Name, StringComparison.OrdinalIgnoreCase);
                }
            }
        }

        #endregion

        #region query-related classes

        public enum LoadingBy
        {
            WhereClause,
            FileGuid,
            UniqueFileId,
            ObjectId
        }

        public class ResolvedObjectInfo
        {
            public SPSObject Object;
            public SortedSortedList<Guid,  Guid, string> RelationDisplays;
            public SortedSortedList<Guid, int, string> PickupDisplays;
            public SortedList<bool, string> BoolDisplays;
        }

        /// <summary>
        /// keeps track of the original data row column
        /// </summary>
        public class LocalDataColumn : DataColumn
        {
            /// <summary>
            /// reference to the 'real' column
            /// </summary>
            public DataColumn OriginalColumn { get; set; }
        } 
        #endregion
    }
}
