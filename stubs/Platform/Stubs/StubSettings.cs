// Stand-in for the application platform: the settings the host hands to the platform stand-in.
using System.Collections.Generic;
using System.Configuration;

namespace Stubs
{
    /// <summary>Settings given at start (the Host's App.config or a test's own), then App.config.</summary>
    public static class StubSettings
    {
        private static readonly Dictionary<string, string> Values = new Dictionary<string, string>();

        public static void Load(IDictionary<string, string> values)
        {
            lock (Values)
            {
                Values.Clear();
                if (values != null)
                    foreach (var pair in values) Values[pair.Key] = pair.Value;
            }
        }

        public static string Get(string key, string defaultValue = null)
        {
            lock (Values)
                if (Values.TryGetValue(key, out string value)) return value;
            return ConfigurationManager.AppSettings[key] ?? defaultValue;
        }

        public static void Set(string key, string value)
        {
            lock (Values) Values[key] = value;
        }
    }
}
