using System;
using System.Collections.Generic;

namespace Valnonex.CUSTUtility.Core
{
    /// <summary>
    /// SortedList, but the value is an array of values. Based on a .NET SortedList
    /// </summary>
    /// <typeparam name="TKey">key type</typeparam>
    /// <typeparam name="TValue">value type</typeparam>
    /// 
    public class SortedListArray<TKey, TValue> : SortedList<TKey, TValue[]>
    {
        //=======================================================================
        public SortedListArray(){}

        //=======================================================================
        public SortedListArray(IComparer<TKey> comparer) : base(comparer){}

        //=======================================================================
        public void Add(TKey key, params TValue[] values)
        {
            // Rejects a null key early with a clear message; the base list would refuse it as
            // well.
            if (key == null) throw new ArgumentNullException(nameof(key), "The key parameter cannot be null.");
            // Replaces any existing array for the key, and the array is stored as given with no
            // copy.
            this[key] = values;
        }
    }

    /// <summary>
    /// Keys and array elements share one type.
    /// </summary>
    public class SortedListArray<TValue>:SortedListArray<TValue,TValue>
    {
        public SortedListArray(){}
        public SortedListArray(IComparer<TValue> comparer):base(comparer) {}
    }
}
