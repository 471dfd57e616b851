/*
 * Tests configuration services against culture lists and STS values written through
 * Stubs.StubSettings. It covers the configuration service's licence, developer mode, console
 * cultures, tab permissions and help URL, then the global configuration's separate culture lists,
 * then the workflow studio URL provider's token lookup and launch URL. Culture settings are
 * comma-separated LCID lists. Each test that changes them calls Cultures, which reloads the global
 * configuration after writing.
 */
extern alias sr;
using System;
using System.Linq;
using talnerex.SPS.Utility.GlobalConfiguration;
using Valnonex.ServiceRepository.Contracts;
using Valnonex.ServiceRepository.Contracts.Components;
using Valnonex.ServiceRepository.Contracts.Settings;
using Xunit;
using SupportedCultureInfo = sr::Valnonex.ServiceRepository.Contracts.DataContracts.SupportedCultureInfo;

namespace Valnonex.Tests.Part001
{
    public class ConfigurationTests : Part001Fixture
    {
        /// <summary>
        /// All four lists are written before ReloadSettings, so one reload picks up the whole set.
        /// </summary>
        private static void Cultures(string supported, string console, string mail, string portal)
        {
            Stubs.StubSettings.Set("SupportedCultures", supported);
            Stubs.StubSettings.Set("ConsoleCultures", console);
            Stubs.StubSettings.Set("MailCultures", mail);
            Stubs.StubSettings.Set("PortalCultures", portal);
            GlobalConfigurationProvider.Instance.ReloadSettings();
        }

        // the configuration service reports licences (refused here), cultures and tab permissions
        [Fact]
        public void ConfigurationService_licence_cultures_and_permissions()
        {
            // The console list 7,9 gives the expected order 7, 9. Culture 9 is expected to be the
            // default; it is first in the supported list and is also the only mail culture, so
            // this data alone does not show which list decides.
            Cultures("9,7", "7,9", "9", "7");
            var service = Get<IConfigurationService>();
            Assert.False(service.IsLicensed("WorkflowStudio"));
            Assert.False(service.IsDeveloperMode());
            var cultures = service.SupportedConsoleCultures();
            Assert.Equal(new[] { 7, 9 }, cultures.Select(c => c.LCID));
            Assert.True(cultures.Single(c => c.LCID == 9).IsDefault);
            // Two random ids are expected to give only denied permissions, while an empty array
            // throws ArgumentException, so an empty request is an error rather than an empty
            // answer.
            Assert.All(service.GetTabulatorPermissions(new[] { Guid.NewGuid(), Guid.NewGuid() }), p => Assert.False(p.IsAllowed));
            Assert.Throws<ArgumentException>(() => service.GetTabulatorPermissions(new Guid[0]));
            // Only a fragment of the help URL is checked, for the culture name "de".
            Assert.Contains("/workflow-designer", service.GetHelpUrl("de"));
        }

        // supported languages are the supported cultures; the console cultures are the console languages
        [Fact]
        public void GlobalConfiguration_reads_each_culture_list_from_its_own_source()
        {
            // The four lists differ here so that each property can be traced to its source.
            // SupportedLanguages follows the supported list 9,7,12, ConsoleSupportedCultures the
            // console list, and MailSupportedCultures the mail list, whose first entry 9 is the
            // mail default. SupportedCultures is expected as 9,12,7, which is the mail list
            // followed by the portal list with the repeated 12 appearing once.
            Cultures("9,7,12", "7", "9,12", "12,7");
            var configuration = Get<IGlobalConfiguration>();
            Assert.Equal(new[] { 9, 7, 12 }, configuration.SupportedLanguages.Select(l => l.LCID));
            Assert.Equal(new[] { 7 }, configuration.ConsoleSupportedCultures);
            Assert.Equal(new[] { 9, 12, 7 }, configuration.SupportedCultures);
            Assert.Equal(new[] { 9, 12 }, configuration.MailSupportedCultures);
            Assert.Equal(9, configuration.MailDefaultCulture);
        }

        // the launch URL is built inside the web request the server serves each call in, from the STS
        // client config; a token ID nobody handed out finds no token
        [Fact]
        public void WorkflowStudio_url_is_built_in_a_web_request_and_unknown_token_ids_find_nothing()
        {
            // Before any request context is opened, an unknown token id and a null id are both
            // expected to give an empty string, not an exception.
            var provider = Get<IWorkflowStudioUrlProvider>();
            Assert.Equal(string.Empty, provider.GetAuthToken("unknown"));
            Assert.Equal(string.Empty, provider.GetAuthToken(null));
            // Both settings are written before the web request is opened, so they are in place
            // when the URL is built.
            Stubs.StubSettings.Set("Sts.ServiceStore.Wcf.Scope", "openid profile");
            Stubs.StubSettings.Set("Sts.ServiceStore.Wcf.RedirectUri", "http://127.0.0.1/wm/WorkflowStudio/");
            // The request context is ended in the finally block by passing null, even if an
            // assertion fails, so it does not carry over into later tests.
            Stubs.PlatformBootstrap.WebRequest("IWorkflowStudioUrlProvider/GetUrlForWorkflowDefinition");
            try
            {
                // The workflow GUID is expected to appear verbatim in the returned URL.
                string url = provider.GetUrlForWorkflowDefinition(new Guid("01000000-0000-4000-8b00-000000000011"), "token");
                Assert.Contains("WorkflowStudio", url);
                Assert.Contains("01000000-0000-4000-8b00-000000000011", url);
            }
            finally
            {
                Stubs.PlatformBootstrap.WebRequest(null);
            }
        }
    }
}
