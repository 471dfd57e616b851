// Stand-in for the application platform: links to the online manuals (base address from the setting HelpBaseUrl).
namespace talnerex.SPS.Utility.HelpConfiguration
{
    public static class HelpConfigurationUrlHelper
    {
        public static string GetWorkflowDesignerManualUrl(string lang)
        {
            string baseUrl = Stubs.StubSettings.Get("HelpBaseUrl", "http://127.0.0.1/help/").TrimEnd('/');
            return baseUrl + "/" + (string.IsNullOrEmpty(lang) ? "en" : lang) + "/workflow-designer";
        }
    }
}
