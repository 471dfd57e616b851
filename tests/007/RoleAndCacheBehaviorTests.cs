/*
 * Tests the entity behaviours that run when roles and workspaces are saved. Saving a role changes
 * its security group and may run the membership procedure, depending on the membership maintenance
 * setting. Saving a workspace resets the workspace service's cache. Workspaces are switched on
 * through a setting that is reloaded before a signed-in user is registered.
 */
extern alias p007;
using System;
using System.Collections.Generic;
using System.Linq;
using p007::Valnonex.Pandora.BizLogic.Workspace;
using p007::Valnonex.Pandora.Persistence.Contracts.Entities;
using Valnonex.Pandora.Contracts.Workspace;
using Valnonex.Persistence.Contracts;
using Xunit;

namespace Valnonex.Tests.Part007
{
    /// <summary>Entity behaviours on save: role membership maintenance and the workspace cache reset.</summary>
    public class RoleAndCacheBehaviorTests : Part007Fixture
    {
        public RoleAndCacheBehaviorTests() : base(new Dictionary<string, string> { ["EnableWorkspaces"] = "true" })
        {
            // Reloads the global configuration so the EnableWorkspaces value passed to the base
            // constructor takes effect.
            talnerex.SPS.Utility.GlobalConfiguration.GlobalConfigurationProvider.Instance.ReloadSettings();
            Container.RegisterInstance<Valnonex.Pandora.Contracts.IPandoraUserProfile>(new User { UserId = U1 });
        }

        private IRecordRepository<UserRoleRecord> Roles => Container.Get<IGenericRecordRepositoryProvider>().GetRepository<UserRoleRecord>("SPSSecurityTypeRole");

        [Fact]
        public void SavingARoleWithoutMembershipMaintenance_DropsItsSecurityGroup()
        {
            // A role whose membership maintenance is not switched on in this test.
            var role = Roles.Get(Id("8f20", 2));
            role.UserRoleBase.SecurityGroup = Guid.NewGuid();
            Roles.Modify(role);

            // The security group set before the save is dropped to Guid.Empty.
            Assert.Equal(Guid.Empty, Roles.Get(Id("8f20", 2)).UserRoleBase.SecurityGroup);
        }

        [Fact]
        public void SwitchingMembershipMaintenanceOn_RunsTheDatabasesMembershipProcedureOnce()
        {
            var role = Roles.Get(Id("8f20", 2));
            role.UserRoleBase.MembershipMaintenance = 1;
            role.UserRoleBase.SecurityGroup = Id("8f23", 1);
            // The first save switches maintenance on and keeps the given security group.
            Roles.Modify(role);
            // saved again with maintenance already on: no second run
            Roles.Modify(Roles.Get(Id("8f20", 2)));

            Assert.Equal(Id("8f23", 1), Roles.Get(Id("8f20", 2)).UserRoleBase.SecurityGroup);
            // the data-layer stand-in keeps each call of the procedure as a row of its table
            Assert.Equal(1L, Convert.ToInt64(Db.ExecuteQuery("SELECT COUNT(*) FROM usp_MaintainRoleMembership").Rows[0][0]));
        }

        [Fact]
        public void SavingAWorkspace_ResetsTheCachedWorkspaces()
        {
            // The cast to the concrete service lets the test call GetWorkspaceItems.
            var service = (WorkspaceService)Container.Get<IWorkspaceService>();
            // Only WS1 is listed at first because WS2 is seeded deactivated; the call also fills
            // the cache that the save must reset.
            Assert.Equal(new[] { WS1 }, service.GetWorkspaceItems().Select(w => w.Id).ToArray());
            var workspaces = Container.Get<IGenericRecordRepositoryProvider>().GetRepository<WorkspaceRecord>("ESMWorkspaceType");

            var ws2 = workspaces.Get(WS2);
            ws2.Workspace.Adapter.SetValue("Activated", true);
            workspaces.Modify(ws2);

            // WS2 appears only if the save reset the cached workspaces; the IDs are sorted so the
            // listing order does not matter.
            Assert.Equal(new[] { WS1, WS2 }, service.GetWorkspaceItems().Select(w => w.Id).OrderBy(id => id).ToArray());
        }
    }
}
