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
            talnerex.SPS.Utility.GlobalConfiguration.GlobalConfigurationProvider.Instance.ReloadSettings();
            Container.RegisterInstance<Valnonex.Pandora.Contracts.IPandoraUserProfile>(new User { UserId = U1 });
        }

        private IRecordRepository<UserRoleRecord> Roles => Container.Get<IGenericRecordRepositoryProvider>().GetRepository<UserRoleRecord>("SPSSecurityTypeRole");

        [Fact]
        public void SavingARoleWithoutMembershipMaintenance_DropsItsSecurityGroup()
        {
            var role = Roles.Get(Id("8f20", 2));
            role.UserRoleBase.SecurityGroup = Guid.NewGuid();
            Roles.Modify(role);

            Assert.Equal(Guid.Empty, Roles.Get(Id("8f20", 2)).UserRoleBase.SecurityGroup);
        }

        [Fact]
        public void SwitchingMembershipMaintenanceOn_RunsTheDatabasesMembershipProcedure()
        {
            var role = Roles.Get(Id("8f20", 2));
            role.UserRoleBase.MembershipMaintenance = 1;

            // the procedure belongs to the platform's database, which the stand-in does not have
            var error = Assert.Throws<NotSupportedException>(() => Roles.Modify(role));
            Assert.Contains("usp_MaintainRoleMembership", error.Message);
        }

        [Fact]
        public void SavingAWorkspace_ResetsTheCachedWorkspaces()
        {
            var service = (WorkspaceService)Container.Get<IWorkspaceService>();
            Assert.Equal(new[] { WS1 }, service.GetWorkspaceItems().Select(w => w.Id).ToArray());
            var workspaces = Container.Get<IGenericRecordRepositoryProvider>().GetRepository<WorkspaceRecord>("ESMWorkspaceType");

            var ws2 = workspaces.Get(WS2);
            ws2.Workspace.Adapter.SetValue("Activated", true);
            workspaces.Modify(ws2);

            Assert.Equal(new[] { WS1, WS2 }, service.GetWorkspaceItems().Select(w => w.Id).OrderBy(id => id).ToArray());
        }
    }
}
