// Stand-in for the application platform: keeps the theme IDs whose cached data was reset (the web client that would read them is not here).
using System;
using System.Collections.Concurrent;

namespace Valnonex.Auth.Contracts.Config
{
    public class UuxConfigManager : IUuxConfigManager
    {
        private readonly ConcurrentDictionary<Guid, DateTime> _resets = new ConcurrentDictionary<Guid, DateTime>();

        public void ResetThemesCache(Guid themeId) => _resets[themeId] = DateTime.UtcNow;

        /// <summary>When a theme's cache was last reset (null: never).</summary>
        public DateTime? LastReset(Guid themeId) => _resets.TryGetValue(themeId, out DateTime at) ? at : (DateTime?)null;
    }
}
