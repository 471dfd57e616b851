// Stand-in for the application platform: base of the global configuration sections (values from Stubs.StubSettings).
using System;
using System.Globalization;
using Stubs;

namespace talnerex.SPS.Utility.GlobalConfiguration
{
    public abstract class ConfigurationSection
    {
        protected ConfigurationSection()
        {
            Reload();
        }

        /// <summary>Reads the section's values from the settings again.</summary>
        public abstract void Reload();

        protected static string Text(string key, string defaultValue = null) => StubSettings.Get(key, defaultValue);

        protected static bool Flag(string key) => bool.TryParse(StubSettings.Get(key), out bool value) && value;

        protected static int Number(string key, int defaultValue = 0) =>
            int.TryParse(StubSettings.Get(key), NumberStyles.Integer, CultureInfo.InvariantCulture, out int value) ? value : defaultValue;

        protected static Guid Id(string key) => Guid.TryParse(StubSettings.Get(key), out Guid value) ? value : Guid.Empty;
    }
}
