// Stand-in for the application platform: the server configuration, read from the settings (Stubs.StubSettings).
namespace Valnonex.Common
{
    public class SettingsConfigurationProvider : IConfigurationProvider
    {
        public string this[string key] => Stubs.StubSettings.Get(key);

        public int GetInt(string key, int defaultValue) => int.TryParse(Stubs.StubSettings.Get(key), out int value) ? value : defaultValue;
    }
}
