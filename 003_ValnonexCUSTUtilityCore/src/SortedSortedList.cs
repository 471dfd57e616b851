using System.Collections.Generic;
using System.Diagnostics.Contracts;

namespace Valnonex.CUSTUtility.Core
{
    /// <summary>
    /// Two-level sorted map: key1 selects an inner list sorted by key2 with its own comparer.
    /// </summary>
    public class SortedSortedList<TKey1, TKey2, TValue> : SortedList<TKey1, SortedList<TKey2, TValue>>
    {
        private readonly IComparer<TKey2> _comparer2 = Comparer<TKey2>.Default;

        public SortedSortedList():base(Comparer<TKey1>.Default){}

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="comparer1">first level, sorted list comparer (default == null)</param>
        /// <param name="comparer2">second level, sorted list comparer (default == null)</param>
        public SortedSortedList(IComparer<TKey1> comparer1=null, IComparer<TKey2> comparer2=null) :
            base(comparer1 ?? Comparer<TKey1>.Default)
        {
            // Inner lists created from now on use this comparer; comparer1 orders only the outer
            // keys.
            _comparer2 = comparer2 ?? Comparer<TKey2>.Default;
        }
      

        //=======================================================================
        public TValue this[TKey1 key1, TKey2 key2]
        {
            get
            {
                // A missing key pair returns default(TValue) and does not throw.
                if (!TryGetValue(key1, key2, out var val)) val = default(TValue);

                return val;
            }
            set
            {
                // Setting creates the inner list when needed and overwrites an existing key2.
                Add(key1, key2, value);
            }
        }


        //=======================================================================
        /// <summary>
        /// Add a record by key 1 and key 2.
        /// </summary>
        /// <param name="key1"> first key, master key</param>
        /// <param name="key2"> second key, detail key</param>
        /// <param name="value"> detail value</param>
        /// 
        public void Add(TKey1 key1, TKey2 key2, TValue value)
        {
            if (!TryGetValue(key1, out var addList))
            {
                addList = new SortedList<TKey2, TValue>(_comparer2);
                this[key1] = addList;
            }

            addList[key2] = value;
        }


        //=======================================================================
        /// <summary>
        /// Remove a record by key 1 and key 2.
        /// </summary>
        /// <param name="key1"> first key, master key</param>
        /// <param name="key2"> second key, detail key</param>
        /// 
        public void Remove(TKey1 key1, TKey2 key2)
        {
            // Removing the last key2 leaves an empty inner list under key1.
            if (TryGetValue(key1, out var addList) && addList.ContainsKey(key2))
                addList.Remove(key2);
        }


        //=======================================================================
        /// <summary>
        /// Search for a record by key 1 and key 2.
        /// </summary>
        /// <param name="key1"> first key, master key</param>
        /// <param name="key2"> second key, detail key</param>
        /// <param name="value"> found value will be stored here</param>
        /// <returns>true if a record can be found and false if not.</returns>
        /// 
        public bool TryGetValue(TKey1 key1, TKey2 key2, out TValue value)
        {
            value = default(TValue);

            return TryGetValue(key1, out var list) && list.TryGetValue(key2, out value);
        }

        //=======================================================================
        /// <summary>
        /// Get a list of sub-records by key 1.
        /// </summary>
        /// <param name="key1"> first key, master key</param>
        /// <returns>found sub-records, never null, can be an empty collection, if no appropriate records can be found.</returns>
        /// 
        public SortedList<TKey2, TValue> GetList(TKey1 key1)
        {
            // Reading a missing key1 also adds an empty inner list, so this call changes the
            // collection.
            if (!TryGetValue(key1, out var list))
            {
                list = new SortedList<TKey2, TValue>(_comparer2);
                this[key1] = list;
            }

            return list;
        }

    }

    /// <summary>
    /// Shortcut for the case where both key levels share one type.
    /// </summary>
    public class SortedSortedList<TKey, TValue> : SortedSortedList<TKey, TKey, TValue>
    {
        public SortedSortedList()
        {}

        public SortedSortedList(IComparer<TKey> comparer1=null, IComparer<TKey> comparer2=null) :
            base(comparer1, comparer2)
        {}

    }
}
