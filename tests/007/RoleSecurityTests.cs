/*
 * Checks role security through the gateway: it loads a role's per-type access rules, stores edited
 * or emptied rule sets, refuses settings without a role, copies a role with its rules, lists
 * entity-type permissions through the user-role service, and reads type info. xUnit builds a new
 * class instance for each test, so each test gets its own gateway. A test stores settings, then
 * calls LoadTypeSettings again to read back what was written.
 */
extern alias p007;
using System;
using System.Linq;
using Valnonex.Hosting.Contracts;
using Valnonex.Pandora.Contracts.Security;
using p007::Valnonex.Pandora.BizLogic.Security;
using talnerex.SPS.BizLayer.Common.Security;
using Xunit;

namespace Valnonex.Tests.Part007
{
    public class RoleSecurityTests : Part007Fixture
    {
        /// <summary>
        /// The seeded role has a WorkspaceType rule with read access 2 and no NavigationType rule,
        /// which the permission test relies on.
        /// </summary>
        private static readonly Guid AgentsRole = Id("8f20", 1), WorkspaceType = Id("8e00", 2), NavigationType = Id("8e00", 1);

        private readonly RoleSecurityGatewayService _gateway = new RoleSecurityGatewayService(null);

        [Fact]
        public void TypeRulesOfARoleAreStoredAndReadBack()
        {
            var settings = _gateway.LoadTypeSettings(AgentsRole, false);
            Assert.Equal(2, settings.Types[WorkspaceType].ReadAccess);

            // The loaded object is edited in place: one rule changes, and a new rule is added
            // under its type id as key. The whole set is then stored.
            settings.Types[WorkspaceType].WriteAccess = 2;
            settings.Types[NavigationType] = new TypeSecurityRule { TypeID = NavigationType, ReadAccess = 1 };
            _gateway.StoreTypeSettings(settings);

            var stored = _gateway.LoadTypeSettings(AgentsRole, true);
            Assert.Equal(2, stored.Types[WorkspaceType].WriteAccess);
            Assert.Equal(1, stored.Types[NavigationType].ReadAccess);
        }

        [Fact]
        public void RulesLeftOutOfTheSettingsAreRemoved()
        {
            var settings = _gateway.LoadTypeSettings(AgentsRole, false);
            // Storing an empty Types map deletes every stored rule of the role instead of keeping
            // the old ones.
            settings.Types.Clear();
            _gateway.StoreTypeSettings(settings);
            Assert.Empty(_gateway.LoadTypeSettings(AgentsRole, true).Types);
        }

        [Fact]
        public void SettingsWithoutARoleAreRejected()
        {
            // A new settings object carries no role, and StoreTypeSettings refuses it with
            // ArgumentException.
            Assert.Throws<ArgumentException>(() => _gateway.StoreTypeSettings(new RoleSecuritySettings()));
        }

        [Fact]
        public void CopiedRoleGetsTheNameAndTheRules()
        {
            // The copy gets a new object id and the given display name, and the role's rules can
            // be loaded under that new id.
            var copy = _gateway.CopySettings(AgentsRole, "Agents 2");

            Assert.Equal("Agents 2", copy.DisplayName);
            Assert.NotEqual(AgentsRole, copy.ObjectId);
            Assert.Equal(2, _gateway.LoadTypeSettings(copy.ObjectId, true).Types[WorkspaceType].ReadAccess);
        }

        [Fact]
        public void RolePermissionsListEveryEntityTypeWithItsAccess()
        {
            // GetPermissions lists every entity type with its name and the role's access, so a
            // stored read level of 2 comes back as AccessLevel 2.
            var service = new UserRoleService(Db, _gateway, null, Container.Get<IDependencyResolver>());
            var permissions = service.GetPermissions(new UserRolePermissionsRequest { RoleObjectId = AgentsRole });

            var workspace = permissions.Entities.Single(e => e.Entity.Id == WorkspaceType);
            Assert.Equal((AccessLevel)2, workspace.Permission.ReadAccess);
            Assert.Equal("ESMWorkspaceType", workspace.Entity.Name);
            // types without a rule come with every access inactive
            var navigation = permissions.Entities.Single(e => e.Entity.Id == NavigationType);
            Assert.Equal(AccessLevel.Inactive, navigation.Permission.ReadAccess);
            Assert.Equal(AccessLevel.Inactive, navigation.Permission.DeleteAccess);
        }

        [Fact]
        public void TypeInfoTellsWhetherTheTypeHasTheCommonClass()
        {
            Assert.Equal("ESMWorkspaceType", _gateway.GetTypeInfo(WorkspaceType).Name);
            Assert.False(_gateway.GetTypeInfo(WorkspaceType).SpsCommonClassBased);
            // An id that matches no entity type gives null rather than an exception.
            Assert.Null(_gateway.GetTypeInfo(Guid.NewGuid()));
        }
    }
}
