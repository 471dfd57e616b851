// Stand-in for the remote servers the modules call: starts the local replacements named in the settings.
namespace Stubs
{
    public static class LocalServers
    {
        /// <summary>Starts each local replacement whose address setting is present (127.0.0.1 only).</summary>
        public static void StartAll()
        {
            if (StubSettings.Get("ReportServerUrl") != null) Servers.ReportServer.Start(StubSettings.Get("ReportServerUrl"));
            if (!string.IsNullOrEmpty(StubSettings.Get("TokenExchangeUrl"))) Servers.TokenExchangeServer.Start(StubSettings.Get("TokenExchangeUrl"));
            if (!string.IsNullOrEmpty(StubSettings.Get("EmpirumServerUrl"))) Servers.EmpirumServer.Start(StubSettings.Get("EmpirumServerUrl")).Load(StubSettings.Get("EmpirumServerObjects"));
            if (!string.IsNullOrEmpty(StubSettings.Get("AuroraUrl"))) Servers.AuroraServer.Start(StubSettings.Get("AuroraUrl"));
            if (!string.IsNullOrEmpty(StubSettings.Get("SilverbackTagsUrl"))) Servers.SilverbackServer.Start(StubSettings.Get("SilverbackTagsUrl")).Load(StubSettings.Get("SilverbackTags"));
            if (!string.IsNullOrEmpty(StubSettings.Get("LIS.ServerHostUrl"))) Servers.LisLibraryServer.Start(StubSettings.Get("LIS.ServerHostUrl"));
            if (!string.IsNullOrEmpty(StubSettings.Get("WebServiceCatalogUrl"))) Servers.WebServiceCatalogServer.Start(StubSettings.Get("WebServiceCatalogUrl")).Load(StubSettings.Get("WebServiceCatalogServices"));
        }
    }
}
