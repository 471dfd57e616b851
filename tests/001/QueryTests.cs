/*
 * Tests the query side of the XAML component service against the seed that Part001Fixture starts.
 * Each test resolves the service through the `sr` extern alias, which selects the contract
 * interface from the aliased assembly, and compares what comes back with the fixture's seeded ids.
 * xUnit builds a new class instance for every test, so each test gets its own platform start,
 * temporary folder and freshly seeded data.
 */
extern alias sr;
using System;
using System.Linq;
using Valnonex.ServiceRepository.BizLogic.Components;
using Valnonex.ServiceRepository.Contracts.DataContracts;
using IXamlComponentService = sr::Valnonex.ServiceRepository.Contracts.ServiceContracts.IXamlComponentService;
using Xunit;

namespace Valnonex.Tests.Part001
{
    public class QueryTests : Part001Fixture
    {
        /// <summary>
        /// The service is resolved from the container each time this property is read; it is not
        /// cached in a field.
        /// </summary>
        private IXamlComponentService Service => Get<IXamlComponentService>();

        // workflow definitions with current and released version, category, creator and context
        [Fact]
        public void GetComponents_lists_workflows_with_versions_category_and_creator()
        {
            // The filter does not set IsNotHidden, so the hidden W2 comes back alongside W1.
            var components = Service.GetComponents(new ComponentSearchCreteria { Type = ComponentType.XamlActivity });
            // The ids are sorted before comparing because the test does not rely on the service's
            // order. W1 ends in 0x11 and W2 in 0x12, so W1 sorts first.
            Assert.Equal(new[] { W1, W2 }, components.Select(c => c.Id).OrderBy(id => id));
            var w1 = components.Single(c => c.Id == W1);
            Assert.Equal("Sample.Approval", w1.Name);
            // W1's current version is 1.1 while its released version is 1.0, so these two asserts
            // check different rows.
            Assert.Equal(W1V11, w1.CurrentVersion.Id);
            Assert.Equal(W1, w1.CurrentVersion.ComponentId);
            Assert.Equal(W1V10, w1.ReleasedVersion.Id);
            Assert.Equal("Standard", w1.CategoryName);
            // The creator name is the SpsUserName value that the fixture passes to the platform
            // start.
            Assert.Equal("Doe", w1.Created.User);
            Assert.Equal(1, w1.IntegrationContext.Value);
            Assert.Null(w1.Lock);
            // A workflow that was never released returns a null ReleasedVersion, not an empty
            // object.
            Assert.Null(components.Single(c => c.Id == W2).ReleasedVersion);
        }

        [Fact]
        public void GetComponents_can_leave_out_hidden_components_and_filter_by_name()
        {
            // IsNotHidden = true leaves out W2. The name filter in the next line still finds W2,
            // so hiding does not block a search by name.
            Assert.Equal(new[] { W1 }, Service.GetComponents(new ComponentSearchCreteria { Type = ComponentType.XamlActivity, IsNotHidden = true }).Select(c => c.Id));
            Assert.Equal(new[] { W2 }, Service.GetComponents(new ComponentSearchCreteria { Type = ComponentType.XamlActivity, Name = "Sample.Draft" }).Select(c => c.Id));
        }

        [Fact]
        public void GetComponent_of_an_unknown_id_fails()
        {
            // A random id is never in the seed. The lookup throws ComponentNotFoundException
            // rather than returning null.
            Assert.Throws<ComponentNotFoundException>(() => Service.GetComponent(Guid.NewGuid()));
        }

        [Fact]
        public void Versions_latest_released_and_content()
        {
            var versions = Service.GetVersions(W1);
            // The versions are compared as their ToString texts, sorted as strings, so "1.0" comes
            // before "1.1".
            Assert.Equal(new[] { "1.0", "1.1" }, versions.Select(v => v.Version.ToString()).OrderBy(v => v));
            Assert.Equal(W1V11, Service.GetLatestVersion(W1).Id);
            Assert.Equal(ComponentVersionState.Released, Service.GetReleasedVersion(W1).State);
            // The latest version (1.1) is in Review state, which is why the latest and released
            // versions differ.
            Assert.Equal(ComponentVersionState.Review, Service.GetLatestVersion(W1).State);
            Assert.Contains("Sequence DisplayName=\"v1.1\"", Service.GetVersionContent(W1V11));
            // GetContent of a component returns the XAML of the current version 1.1, not the
            // released 1.0.
            Assert.Equal(Service.GetVersionContent(W1V11), Service.GetContent(W1));
            // GetXaml looks a workflow up by name plus major 1 and minor 0, which resolves to the
            // same XAML as W1V10.
            Assert.Equal(Service.GetVersionContent(W1V10), Service.GetXaml("Sample.Approval", 1, 0));
        }

        // the last version of a name is the released one, else the current one
        [Fact]
        public void GetLastVersionId_prefers_the_released_version()
        {
            Assert.Equal(W1V10, Service.GetLastVersionId("Sample.Approval"));
            Assert.Equal(W2V10, Service.GetLastVersionId("Sample.Draft"));
            // xUnit's Assert.Throws matches the exact type, so an unknown name must throw a plain
            // Exception, not a subclass.
            Assert.Throws<Exception>(() => Service.GetLastVersionId("Sample.Unknown"));
        }

        // localized strings and visual steps of a workflow, with their cultures
        [Fact]
        public void Localized_strings_and_visual_group_of_a_workflow()
        {
            // Assert.Single returns the only entry, which belongs to version 1.1.
            var strings = Assert.Single(Service.GetComponentLocalizedStrings(W1));
            Assert.Equal("Greeting", strings.Entity.Key);
            Assert.Equal(W1V11, strings.VersionId);
            // Cultures are LCIDs: 7 is the neutral German culture and 9 the neutral English one.
            Assert.Equal("Hallo", strings.ResourceLocalizations.Single(l => l.Culture == 7).Localization.Value);

            var group = Service.GetVisualGroupLocalization(W1);
            var step = Assert.Single(group.VisualSteps);
            Assert.Equal("Approve", step.Entity.Name);
            Assert.Equal("Genehmigen", step.ResourceLocalizations.Single(l => l.Culture == 7).Localization.Name);
            // Assert.Equal compares sequences in order, so the supported cultures must come back
            // as 9 then 7.
            Assert.Equal(new[] { 9, 7 }, group.SupportedCultures);
        }

        [Fact]
        public void Supported_cultures_and_integration_contexts()
        {
            // The LCIDs passed in come back as culture entries, one for each id.
            var cultures = Service.GetSupportedCultureInfos(new[] { 7 });
            Assert.Equal(7, Assert.Single(cultures).LCID);
            Assert.Equal(new[] { 1, 2 }, Service.GetIntegrationContexts().Select(c => c.Value));
            // Index 1 is the context with value 2, and it runs on the client.
            Assert.Equal(WorkflowContextType.Client, Service.GetIntegrationContexts()[1].ExecuteOnClient);
        }
    }
}
