// Stand-in for the application platform: the legacy licence-management engine's configuration values.
namespace talnerex.LicenseManager.BizLogic.Components
{
    public static class ConfigHelper
    {
        /// <summary>The address of the catalogue (LIS) server (setting LIS.ServerHostUrl).</summary>
        public static string GetLisServerHostUrl() => Stubs.StubSettings.Get("LIS.ServerHostUrl");
    }
}
