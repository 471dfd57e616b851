// Stand-in for the application platform: a dictionary kept by the cache provider (cleared with the caches).
using System.Collections.Concurrent;

namespace Valnonex.Common.Collections
{
    public class CacheObservableDictionary<TKey, TValue> : ConcurrentDictionary<TKey, TValue>
    {
    }
}
