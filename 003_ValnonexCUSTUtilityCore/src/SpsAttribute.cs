/*
 * Orders attributes for sorting: names found in the first-column list come before all other names,
 * in list order, and the rest sort alphabetically ignoring case. When both attributes are used in
 * a type attribute, only their names decide the order. The two comparers apply the same logic, one
 * to SPSAttribute and one to ObjectAttribute, using _firstColumns and _fixedAttr from the
 * AttributeNameComparer base.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using talnerex.SPS.DataLayer.Schema;
using talnerex.SPS.DataLayer.Schema.Internal;

namespace Valnonex.CUSTUtility.Core
{
    /// <summary>
    /// Compare two SPS Attributes regarding their model column order. 
    /// </summary>
    public class SpsAttributeNameComparer : AttributeNameComparer, IComparer<SPSAttribute>
    {
        public SpsAttributeNameComparer()
        {
        }

        /// <summary>
        /// The names are copied into a new list, so changing the caller's array later does not
        /// change the order.
        /// </summary>
        public SpsAttributeNameComparer(params string[] firstColumns)
            => _firstColumns = firstColumns.ToList();

        public SpsAttributeNameComparer(IEnumerable<string> firstColumns)
            => _firstColumns = firstColumns.ToList();

        public int Compare(SPSAttribute x, SPSAttribute y)
        {
            // If only one of the pair is used in a type attribute, this check is skipped and the
            // first-column ranking below applies.
            if (x.IsUsedInTypeAttribute && y.IsUsedInTypeAttribute)
                return string.Compare(x.Name, y.Name,
                    StringComparison.OrdinalIgnoreCase);

            var result = 0;
            // FindIndex returns -1 when the name is not listed.
            var iX = _firstColumns.FindIndex(f =>
                string.Equals(f, x.Name, StringComparison.InvariantCultureIgnoreCase));
            var iY = _firstColumns.FindIndex(f =>
                string.Equals(f, y.Name, StringComparison.InvariantCultureIgnoreCase));

            // With first columns ["Id","Name"], comparing x "Name" to y "Id" gives 1 against 0, so
            // the result is positive and Id sorts first. Comparing "Id" to an unlisted "Zeta"
            // gives -1, so Id comes first. Two unlisted names compare by name.
            if (iX >= 0 && iY >= 0)
                result = iX.CompareTo(iY);
            else if (iX >= 0)
                result = -1;
            else if (iY >= 0)
                result = 1;
            else
                result = string.Compare(x.Name, y.Name, StringComparison.InvariantCultureIgnoreCase);

            return result;
        }

        /// <summary>
        /// Plain is built by the parameterless constructor, and Default ranks by _fixedAttr.
        /// </summary>
        public static SpsAttributeNameComparer Plain     = new SpsAttributeNameComparer();
        public static SpsAttributeNameComparer Default   = new SpsAttributeNameComparer(_fixedAttr);
    }

    /// <summary>
    /// Compare two Object Attributes regarding their model column order. 
    /// </summary>
    public class ObjectAttributeNameComparer : AttributeNameComparer, IComparer<ObjectAttribute>
    {
        public ObjectAttributeNameComparer()
        {
        }

        public ObjectAttributeNameComparer(params string[] firstColumns)
            => _firstColumns = new List<string>(firstColumns);

        public ObjectAttributeNameComparer(IEnumerable<string> firstColumns)
            => _firstColumns = new List<string>(firstColumns);

        public int Compare(ObjectAttribute x, ObjectAttribute y)
        {
            // This uses the same type-attribute rule as the SPS comparer.
            if (x.IsUsedInTypeAttribute && y.IsUsedInTypeAttribute)
                return string.Compare(x.Name, y.Name,
                    StringComparison.OrdinalIgnoreCase);

            var result = 0;
            var iX = _firstColumns.FindIndex(f =>
                string.Equals(f, x.Name, StringComparison.InvariantCultureIgnoreCase));
            var iY = _firstColumns.FindIndex(f =>
                string.Equals(f, y.Name, StringComparison.InvariantCultureIgnoreCase));

            if (iX >= 0 && iY >= 0)
                result = iX.CompareTo(iY);
            else if (iX >= 0)
                result = -1;
            else if (iY >= 0)
                result = 1;
            else
                result = string.Compare(x.Name, y.Name, StringComparison.InvariantCultureIgnoreCase);

            return result;
        }

        /// <summary>
        /// These are shared instances that mirror the SPS Plain and Default comparers.
        /// </summary>
        public static ObjectAttributeNameComparer Plain   = new ObjectAttributeNameComparer();
        public static ObjectAttributeNameComparer Default = new ObjectAttributeNameComparer(_fixedAttr);
    }
}
