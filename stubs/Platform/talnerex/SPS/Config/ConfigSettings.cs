// Stand-in for the application platform: configuration values, read from Stubs.StubSettings.
using System;
using System.Globalization;

namespace talnerex.SPS.Config
{
    public class ConfigSettings
    {
        /// <summary>The raw value of a configuration key, or null.</summary>
        public string this[string key] => Stubs.StubSettings.Get(key);

        /// <summary>The folder the server is installed in (setting ApplicationBasePath).</summary>
        public string ApplicationBasePath => Stubs.StubSettings.Get("ApplicationBasePath") ?? AppDomain.CurrentDomain.BaseDirectory;

        /// <summary>Where the server looks for its binaries; defaults to ApplicationBasePath\bin.</summary>
        public string OverrideApplicationBinFolder { get; set; }

        /// <summary>The folder of the server's binaries: the override when set, else the folder the host runs from.</summary>
        public string ApplicationBinFolder => OverrideApplicationBinFolder ?? AppDomain.CurrentDomain.BaseDirectory;

        public string GetString(string key, string defaultValue = null) => this[key] ?? defaultValue;

        public int GetInt(string key, int defaultValue)
            => int.TryParse(this[key], NumberStyles.Integer, CultureInfo.InvariantCulture, out int value) ? value : defaultValue;

        public bool GetBoolean(string key, bool defaultValue)
            => bool.TryParse(this[key], out bool value) ? value : defaultValue;
    }
}
