/*
 * Holds the caching settings for a data query result and builds the cache key under which that
 * result is stored, optionally split by the caller's culture.
 */
using System;
using System.Threading;

namespace Valnonex.Pandora.Contracts.DataQuery
{
    public class DataQueryCacheInfo
    {
        public DataQueryCacheInfo()
        { }

        /// <summary>
        /// Copies the three settings from source but always draws a fresh Tag from Guid.NewGuid, so
        /// the copy gets its own tag. Source must not be null.
        /// </summary>
        public DataQueryCacheInfo(DataQueryCacheInfo source) : this(source.AllowCache, source.CultureSensitive, source.CacheInterval, Guid.NewGuid()) { }

        public DataQueryCacheInfo(bool allowCache, bool cultureSensitive, int cacheInterval, Guid tag)
        {
            this.AllowCache = allowCache;
            this.CultureSensitive = cultureSensitive;
            this.CacheInterval = cacheInterval;
            this.Tag = tag;
        }

        public bool AllowCache { get; set; }
        public bool CultureSensitive { get; set; }
        public int CacheInterval { get; set; }
        public Guid Tag { get; set; }

        /// <summary>
        /// Returns the query id as a hyphenated GUID string when culture is ignored. Otherwise it
        /// appends an underscore and the parent of the current thread's culture, so under en-US the
        /// key is the id followed by _en, and every en-* culture shares one cache entry.
        /// </summary>
        public string GetCacheKey(Guid dataQueryId)
        {
            var id = dataQueryId.ToString();
            if (this.CultureSensitive == false)
            {
                return id;
            }

            return string.Format("{0}_{1}", id, Thread.CurrentThread.CurrentCulture.Parent);
        }
    }
}
