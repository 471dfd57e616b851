// Stand-in for the application platform: the server's default configuration provider (the settings, as SettingsConfigurationProvider reads them).
namespace Valnonex.Common
{
    public class DefaultConfigurationProvider : SettingsConfigurationProvider
    {
    }
}
