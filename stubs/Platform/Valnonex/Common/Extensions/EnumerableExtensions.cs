// Stand-in for the application platform: sequence helpers.
using System;
using System.Collections.Generic;

namespace Valnonex.Common.Extensions
{
    public static class EnumerableExtensions
    {
        /// <summary>The first element of each key, in order.</summary>
        /// <summary>The first item of each key, keys compared by the comparer.</summary>
        public static IEnumerable<T> DistinctBy<T, TKey>(this IEnumerable<T> source, Func<T, TKey> keySelector, IEqualityComparer<TKey> comparer)
        {
            var seen = new HashSet<TKey>(comparer);
            foreach (var item in source)
                if (seen.Add(keySelector(item))) yield return item;
        }

        public static IEnumerable<T> DistinctBy<T, TKey>(this IEnumerable<T> source, Func<T, TKey> keySelector)
        {
            var seen = new HashSet<TKey>();
            foreach (T item in source)
                if (seen.Add(keySelector(item)))
                    yield return item;
        }

        /// <summary>The values joined with the separator.</summary>
        public static string Join(this IEnumerable<string> values, string separator) => string.Join(separator, values);
    }
}
