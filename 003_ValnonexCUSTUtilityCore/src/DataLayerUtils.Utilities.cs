using System;
using System.Collections.Generic;
using talnerex.SPS.DataLayer.Schema.Internal;

namespace Valnonex.CUSTUtility.Core
{
    /// <summary>
    /// DataLayer Util Methods
    /// </summary>
    public static partial class DataLayerUtils
    {
        /// <summary>
        /// The true flag makes any use a compile error. The comparison rules below must stay
        /// unchanged for anything still bound to this type.
        /// </summary>
        [Obsolete("Please use ObjectAttributeNameComparer", true)]
        public class AttributeComparer : IComparer<ObjectAttribute>
        {
            #region Constructors

            /// <summary>
            /// The empty default is overwritten by the constructor. A caller can still pass null
            /// explicitly, and Array.IndexOf would then throw on the first compare.
            /// </summary>
            private string[] _fixedAttr = new string[0];

            /// <summary>
            /// This sorting algorithm wil define a different "display" order for ObjectAttribute(s). The <paramref name="firstAttributes"/> come first, all others are sorted by name.
            /// </summary>
            /// <param name="firstAttributes"></param>
            public AttributeComparer(params string[] firstAttributes)
            {
                // The array is stored by reference, not copied. Changing it after construction
                // changes the sort order.
                _fixedAttr = firstAttributes;
            }

            #endregion Constructors


            /// <summary>
            /// Listed names sort by their position in the list and always come before unlisted
            /// names. Unlisted names sort alphabetically, ignoring case. With ("Name", "ID"), the
            /// order is Name, ID, then age, Zip. Matching against the list is case-sensitive, so
            /// "name" counts as unlisted.
            /// </summary>
            public int Compare(ObjectAttribute x, ObjectAttribute y)
            {
                // IndexOf returns -1 when a name is not listed. If a name is listed twice, its
                // first position is used.
                int n1 = Array.IndexOf(_fixedAttr, x.Name);
                int n2 = Array.IndexOf(_fixedAttr, y.Name);

                // Both names are listed, so their list positions decide the order. When both are
                // the same name the result is 0.
                if (n1 > -1 && n2 > -1) return n1.CompareTo(n2);
                // Exactly one name is listed. Returning -1 here and 1 below keeps the result
                // antisymmetric, as sorting requires.
                if (n1 > -1) return -1;
                if (n2 > -1) return 1;

                // This ordinal comparison ignores case, so names differing only in case compare
                // equal and their relative order after a sort is not defined.
                return string.Compare(x.Name, y.Name, StringComparison.OrdinalIgnoreCase);
            }
        }
    }
}
