/*
 * Shared comparer for int? values that delegates to Nullable.Compare, so null sorts before every
 * number.
 */
using System;
using System.Collections.Generic;

namespace Valnonex.CUSTUtility.Core
{
    public class NullableIntComparer : IComparer<int?>
    {
        public static NullableIntComparer Instance { get; } = new NullableIntComparer();

        public int Compare(int? x, int? y)
        {
            return Nullable.Compare(x, y);
        }
    }
}
