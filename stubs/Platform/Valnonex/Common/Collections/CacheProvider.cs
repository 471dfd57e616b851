// Stand-in for the application platform: in-process caches (no distribution between servers).
using System;

namespace Valnonex.Common.Collections
{
    public class CacheProvider : ICacheProvider
    {
        public ICollectionCache<TKey, TValue> Create<TKey, TValue>() => new CollectionCache<TKey, TValue>();
        public ICollectionCache<TKey, TValue> Create<TKey, TValue>(string name) => new CollectionCache<TKey, TValue>();
        public ICollectionCache<TKey, TValue> Create<TKey, TValue>(TimeSpan lifetime) => new CollectionCache<TKey, TValue>(lifetime);
        public ICollectionCache<TKey, TValue> Create<TKey, TValue>(string name, TimeSpan lifetime) => new CollectionCache<TKey, TValue>(lifetime);
        public ICollectionCache<TKey, TValue> Create<TKey, TValue>(string name, int lifetimeSeconds) => new CollectionCache<TKey, TValue>(TimeSpan.FromSeconds(lifetimeSeconds));
        public CacheObservableDictionary<TKey, TValue> CreateDictionary<TKey, TValue>(string name) => new CacheObservableDictionary<TKey, TValue>();
    }
}
