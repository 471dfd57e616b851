// Stand-in for the application platform: creates the named caches of the process.
using System;

namespace Valnonex.Common.Collections
{
    public interface ICacheProvider
    {
        ICollectionCache<TKey, TValue> Create<TKey, TValue>();
        ICollectionCache<TKey, TValue> Create<TKey, TValue>(string name);
        ICollectionCache<TKey, TValue> Create<TKey, TValue>(TimeSpan lifetime);
        ICollectionCache<TKey, TValue> Create<TKey, TValue>(string name, TimeSpan lifetime);
        /// <summary>Lifetime in seconds.</summary>
        ICollectionCache<TKey, TValue> Create<TKey, TValue>(string name, int lifetimeSeconds);
        CacheObservableDictionary<TKey, TValue> CreateDictionary<TKey, TValue>(string name);
    }
}
