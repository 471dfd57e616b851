// Stand-in for the application platform: answers configuration keys for an observing provider (the registered reader, then the settings).
namespace Valnonex.Common.Configuration
{
    public class SPSConfigurationEngine
    {
        public string GetValue(string key)
            => ConfigurationDataLayerFactory.Instance.Get<SPSConfigurationReader>()?.Read(key) ?? Stubs.StubSettings.Get(key);
    }
}
