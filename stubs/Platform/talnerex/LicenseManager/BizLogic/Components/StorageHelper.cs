// Stand-in for the application platform: the legacy licence-management engine's key/value storage of state objects (kept in memory).
using System;
using System.Collections.Concurrent;

namespace talnerex.LicenseManager.BizLogic.Components
{
    public static class StorageHelper
    {
        private static readonly ConcurrentDictionary<string, object> Items = new ConcurrentDictionary<string, object>(StringComparer.OrdinalIgnoreCase);

        /// <summary>The object stored under the key when it is of the type, else null.</summary>
        public static object GetInfo(string key, Type type) => Items.TryGetValue(key, out object value) && type.IsInstanceOfType(value) ? value : null;

        public static void SetInfo(string key, object value) => Items[key] = value;
    }
}
