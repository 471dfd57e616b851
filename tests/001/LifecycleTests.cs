extern alias sr;
using System;
using System.Linq;
using Valnonex.ServiceRepository.Contracts.DataContracts;
using Xunit;
using IXamlComponentService = sr::Valnonex.ServiceRepository.Contracts.ServiceContracts.IXamlComponentService;

namespace Valnonex.Tests.Part001
{
    public class LifecycleTests : Part001Fixture
    {
        private IXamlComponentService Service => Get<IXamlComponentService>();

        private static int State(Guid componentId) => Convert.ToInt32(Value("SELECT State FROM SPSCommonClassBase WHERE [Expression-ObjectID] = @id", componentId));

        // a version in review (given, or the component's current one) passes the release checks;
        // the worker compatibility check then loads its XAML through WF4, so nothing is saved here
        [Fact]
        public void ReleaseVersion_checks_the_version_then_loads_it_through_WF4()
        {
            AssertStoppedAtWf4(Record.Exception(() => Service.ReleaseVersion(W1, W1V11)));
            AssertStoppedAtWf4(Record.Exception(() => Service.ReleaseCurrentVersions(new[] { W1 })));
            Assert.Equal(W1V10, Service.GetComponent(W1).ReleasedVersion.Id);
            Assert.Equal(ComponentVersionState.Review, Service.GetLatestVersion(W1).State);
        }

        // only a version in review can be released
        [Fact]
        public void ReleaseVersion_of_a_version_not_in_review_does_nothing()
        {
            Service.UndoReleaseVersion(W1, W1V10);
            Service.ReleaseVersion(W1, W1V10);
            Assert.Null(Service.GetComponent(W1).ReleasedVersion);
        }

        [Fact]
        public void ReleaseVersion_of_another_components_version_fails()
        {
            Assert.ThrowsAny<Exception>(() => Service.ReleaseVersion(W1, W2V10));
            Assert.Equal(W1V10, Service.GetComponent(W1).ReleasedVersion.Id);
        }

        // undoing the only release leaves the workflow without a released version, deactivated
        [Fact]
        public void UndoReleaseVersion_of_the_only_release_deactivates()
        {
            Service.UndoReleaseVersion(W1, W1V10);
            var w1 = Service.GetComponent(W1);
            Assert.Null(w1.ReleasedVersion);
            Assert.Equal(ComponentState.Deactivated, w1.State);
            Assert.Equal((int)ComponentVersionState.Committed, Convert.ToInt32(Value("SELECT State FROM PLSLXamlComponentClassVersion WHERE ID = @id", W1V10)));
        }

        [Fact]
        public void Activate_and_Deactivate_change_the_component_state()
        {
            Service.Activate(W2);
            Assert.Equal((int)ComponentState.Activating, State(W2));
            Service.Deactivate(W1);
            Assert.Equal((int)ComponentState.Deactivated, State(W1));
        }

        // an inactive workflow can be deleted; an active one is kept
        [Fact]
        public void Delete_removes_an_inactive_workflow_only()
        {
            Service.Delete(W2);
            Assert.False(Service.HasComponent(W2));
            Service.Delete(W1);
            Assert.True(Service.HasComponent(W1));
        }

        [Fact]
        public void DeleteVersion_removes_a_version_in_review_only()
        {
            Service.DeleteVersion(W1, W1V10);
            Assert.Equal(2, Service.GetVersions(W1).Length);
            Service.DeleteVersion(W2, W2V10);
            Assert.Empty(Service.GetVersions(W2));
        }

        // checking worker compatibility loads the XAML, which needs WF4
        [Fact]
        public void CheckCompatibility_loads_the_workflow_through_WF4()
        {
            AssertStoppedAtWf4(Record.Exception(() => Service.CheckCompatibility(W1)));
        }
    }
}
