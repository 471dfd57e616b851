// Stand-in for the application platform: a named in-process cache of one key/value kind.
using System;
using System.Collections.Generic;

namespace Valnonex.Common.Collections
{
    /// <summary>Enumerates the keys (as text, as a distributed cache stores them) of the entries that have not expired.</summary>
    public interface ICollectionCache<TKey, TValue> : IEnumerable<string>
    {
        TValue AddOrGetExisting(TKey key, Func<TValue> factory);
        /// <summary>Like AddOrGetExisting, the new entry expiring after the given seconds.</summary>
        TValue AddOrGetExisting(TKey key, Func<TValue> factory, int lifetimeSeconds);
        void AddEntry(TKey key, TValue value);
        bool TryGetEntry(TKey key, out TValue value);
        bool TryGetCacheItem(TKey key, out TValue value);
        void RemoveEntry(TKey key);
        void Clear();
        IEnumerable<TValue> Values { get; }
        /// <summary>The entries that have not expired, keyed by the text of their keys (as a distributed cache stores them).</summary>
        IEnumerable<KeyValuePair<string, TValue>> All { get; }
        int Count { get; }
        /// <summary>Called with the key and value of each entry removed (explicitly or on expiry).</summary>
        Action<TKey, TValue> RemovedCallback { get; set; }
    }
}
