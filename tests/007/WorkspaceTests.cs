/*
 * Tests the workspace service with workspaces switched on through configuration. The tests read
 * the current workspace from a request header, get its ownership roles and public flag, and list
 * workspaces while leaving out deactivated ones.
 */
extern alias p007;
using System;
using System.Collections.Generic;
using System.Linq;
using p007::Valnonex.Pandora.BizLogic.Workspace;
using p007::Valnonex.Pandora.Persistence;
using Valnonex.WebApi.Contracts;
using Xunit;

namespace Valnonex.Tests.Part007
{
    public class WorkspaceTests : Part007Fixture
    {
        public WorkspaceTests() : base(new Dictionary<string, string> { ["EnableWorkspaces"] = "true" })
        {
            // The configuration provider is reloaded so that the EnableWorkspaces value passed to
            // the fixture takes effect.
            talnerex.SPS.Utility.GlobalConfiguration.GlobalConfigurationProvider.Instance.ReloadSettings();
        }

        private WorkspaceService Service() => new WorkspaceService(Caches, new WorkspaceRepository(Db), new RequestPropertiesProvider());

        [Fact]
        public void GetWorkspaceOwnership_GivesTheRolesOfTheRequestedWorkspace()
        {
            // SetHeader is called on the provider type rather than on an instance, so the header
            // is cleared in finally to keep it out of other tests.
            RequestPropertiesProvider.SetHeader("mx-user-current-workspace", WS1.ToString());
            try
            {
                var service = Service();

                Assert.Equal(WS1, service.GetWorkspaceIdFromUserRequest());
                Assert.Equal(new[] { R1.ToString() }, service.GetWorkspaceOwnership().Roles);
                Assert.True(service.IsWorkspacePublic());
            }
            finally
            {
                RequestPropertiesProvider.SetHeader("mx-user-current-workspace", null);
            }
        }

        [Fact]
        public void GetWorkspaceItems_LeavesOutDeactivatedWorkspaces()
        {
            var items = Service().GetWorkspaceItems();

            // Only WS1 is listed, and WS2 is not found by id either.
            Assert.Equal(new[] { WS1 }, items.Select(w => w.Id).ToArray());
            Assert.Null(Service().GetWorkspaceById(WS2));
        }

        [Fact]
        public void GetWorkspaceIdFromUserRequest_WithoutHeaderIsEmpty()
        {
            // Without the header the workspace id is Guid.Empty, and ownership is null.
            Assert.Equal(Guid.Empty, Service().GetWorkspaceIdFromUserRequest());
            Assert.Null(Service().GetWorkspaceOwnership());
        }
    }
}
