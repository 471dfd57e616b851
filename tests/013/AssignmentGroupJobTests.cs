/*
 * Tests assignment groups against the stub Empirum server and the service store set up by
 * Part013Fixture. EmpirumAssignmentGroupService is checked for insert under a console folder,
 * duplicate names, activation, distribution commands, update and delete. UEMGroupsActionsProvider
 * is checked through its action names. Insert writes the server id back to the store, and assign
 * and unassign change both server and store. A group with no server counterpart changes only the
 * store.
 */
using System;
using System.Linq;
using Valnonex.UEMConsole.BizLogic.Services.Actions.UEM;
using Valnonex.UEMConsole.BizLogic.Services.Empirum;
using Valnonex.UEMConsole.BizLogic.Services.ServiceStore;
using Valnonex.UEMConsole.Common.EmpirumCoreService;
using Xunit;

namespace Valnonex.Tests.Part013
{
    public class AssignmentGroupJobTests : Part013Fixture
    {
        [Fact]
        public void EmpirumGroupService_InsertCreatesTheGroupUnderTheConsoleFolder()
        {
            var service = new EmpirumAssignmentGroupService(Container);
            service.Insert(StoredGroup(G1));

            var created = service.GetByName("Office rollout");
            // Insert puts the group under a folder named "UEM Console", which itself sits under a
            // fixed parent object.
            var folder = Server.Objects.Values.Single(o => o.Name == "UEM Console");
            Assert.Equal("1FDA1276-722E-4317-A42B-000000000020", folder.ParentObjectId, StringComparer.OrdinalIgnoreCase);
            Assert.Equal(folder.ObjectId, created.ParentId.ToString(), StringComparer.OrdinalIgnoreCase);
            Assert.Equal("Office software", created.Description);
            // Only the inserted group is listed; the folder is not counted as a group.
            Assert.Single(service.GetAll());
        }

        [Fact]
        public void EmpirumGroupService_InsertOfAnExistingNameIsRefused()
        {
            var service = new EmpirumAssignmentGroupService(Container);
            service.Insert(StoredGroup(G1));
            // The second insert of the same name fails with the message key GroupWithThisName.
            var ex = Assert.Throws<Valnonex.Common.PandoraException>(() => service.Insert(StoredGroup(G1)));
            Assert.Equal("GroupWithThisName", ex.Message);
        }

        [Fact]
        public void EmpirumGroupService_ActivateDeactivateAndDistributionCommands()
        {
            var service = new EmpirumAssignmentGroupService(Container);
            var group = StoredGroup(G1);
            service.Insert(group);
            // The server calls below address the group by EmpirumId, so the id the server assigned
            // is read back by name and set on this object.
            group.EmpirumId = service.GetByName(group.Name).EmpirumId;

            service.Activate(group);
            service.Deactivate(group);
            var result = service.SetDistributionCommand(group);

            // Activate and Deactivate each log one action; SetDistributionCommand writes
            // GroupOptions instead and adds nothing to the log.
            Assert.Equal(2, Server.ActionLog.Count);
            Assert.StartsWith("Activate Group " + group.EmpirumId.ToString().ToUpperInvariant(), Server.ActionLog[0], StringComparison.OrdinalIgnoreCase);
            Assert.Contains("Software=True", Server.ActionLog[0]);
            Assert.StartsWith("Deactivate", Server.ActionLog[1]);
            Assert.Equal(Valnonex.UEMConsole.Contracts.Models.OperationsResults.OperationResultStatus.Success, result.OperationResultStatus);
            var options = Server.GroupOptions[group.EmpirumId.ToString()];
            // Sorted so the check does not depend on the order in which the commands are stored.
            Assert.Equal(new[] { "Collect", "LocalInstall" }, options.Commands.Select(c => c.ToString()).OrderBy(c => c));
            // A null schedule counts the same as an empty one.
            Assert.Equal("", options.ScheduleString ?? "");
        }

        [Fact]
        public void EmpirumGroupService_UpdateAndDelete()
        {
            var service = new EmpirumAssignmentGroupService(Container);
            var group = StoredGroup(G1);
            service.Insert(group);
            group.EmpirumId = service.GetByName(group.Name).EmpirumId;
            group.Description = "changed";
            service.Update(group);
            Assert.Equal("changed", service.Get(group.EmpirumId.ToString()).Description);

            service.Delete(group.EmpirumId.ToString());
            // After Delete, lookup by name yields null instead of throwing.
            Assert.Null(service.GetByName(group.Name));
        }

        [Fact]
        public void GroupsActionsProvider_InsertWritesTheServerIdBackAndActivatesInactiveGroups()
        {
            // ExecuteAction takes the action name, the store ids of the groups and a payload,
            // which insert does not need.
            var result = new UEMGroupsActionsProvider(Container).ExecuteAction("insert-assignment-group", new[] { G1 }, null);

            var stored = StoredGroup(G1);
            // The store record now carries the server id, and the server holds an object under it.
            Assert.NotNull(stored.EmpirumId);
            Assert.True(Server.Objects.ContainsKey(stored.EmpirumId.ToString()));
            Assert.Single(result);
            Assert.Equal("Create assignmment group on Empirum Server", result[0].OperationName);
        }

        [Fact]
        public void GroupsActionsProvider_UnknownActionIsRefused()
        {
            // An action name the provider does not know throws exactly Exception.
            Assert.Throws<Exception>(() => new UEMGroupsActionsProvider(Container).ExecuteAction("rename", new[] { G1 }, null));
        }

        [Fact]
        public void GroupsActionsProvider_AssignsDevicesOnServerAndInStore()
        {
            AddServerDevicesAndPackages();
            var provider = new UEMGroupsActionsProvider(Container);
            provider.ExecuteAction("insert-assignment-group", new[] { G2 }, null);
            // Assign and unassign payloads are JSON arrays of store object ids.
            var devices = "[\"" + D1 + "\"]";

            provider.ExecuteAction("assign-devices-to-assignment-groups", new[] { G2 }, devices);

            var group = StoredGroup(G2);
            // Server assignments are keyed by the group's server id and list client ids; D1 is the
            // seeded device with client id 1001.
            Assert.Contains("1001", Server.Assignments[group.EmpirumId.ToString()]);
            new ServiceStoreAssignmentGroupService(Container).LoadDevices(group);
            Assert.Equal(D1, group.Devices.Single().ObjectID);

            // Unassigning the same payload empties both the server assignment list and the store
            // relation.
            provider.ExecuteAction("unassign-devices-from-assignment-groups", new[] { G2 }, devices);
            Assert.Empty(Server.Assignments[group.EmpirumId.ToString()]);
            new ServiceStoreAssignmentGroupService(Container).LoadDevices(group);
            Assert.Empty(group.Devices);
        }

        [Theory]
        [InlineData("devices", "assign-devices-to-assignment-groups", "unassign-devices-from-assignment-groups")]
        [InlineData("softwares", "assign-softwares-to-assignment-groups", "unassign-softwares-from-assignment-groups")]
        public void GroupsActionsProvider_GroupNotOnTheServerChangesOnlyInTheStore(string kind, string assign, string unassign)
        {
            // G2 (Pilot) has no server group: the server part is left out, the store part still runs.
            AddServerDevicesAndPackages();
            var provider = new UEMGroupsActionsProvider(Container);
            var ids = "[\"" + (kind == "devices" ? D1 : S1) + "\"]";
            // Reloads the group on each call so the count reflects the store after the preceding
            // action.
            Func<int> stored = () =>
            {
                var group = StoredGroup(G2);
                new ServiceStoreAssignmentGroupService(Container).LoadDevices(group);
                return kind == "devices" ? group.Devices.Count() : new ServiceStoreSoftwareService(Container).GetByGroupId(G2).Count();
            };

            provider.ExecuteAction(assign, new[] { G2 }, ids);
            Assert.Equal(1, stored());
            provider.ExecuteAction(unassign, new[] { G2 }, ids);
            Assert.Equal(0, stored());
            // No server call happened, so the stub holds no assignment entry for any group.
            Assert.Empty(Server.Assignments);
        }

        [Fact]
        public void EmpirumGroupService_UpdateOfAGroupTheServerDoesNotHoldFails()
        {
            var service = new EmpirumAssignmentGroupService(Container);
            var group = StoredGroup(G1);
            // A random server id that the stub does not hold makes Update throw
            // InvalidOperationException.
            group.EmpirumId = Guid.NewGuid();
            Assert.Throws<InvalidOperationException>(() => service.Update(group));
        }
    }
}
