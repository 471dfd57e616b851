/*
 * Exercises the device actions, the device service that writes to the distribution server, and the
 * service store device catalogue, against the seeded database and the server object the fixture
 * empties before each test. Action tests first put the computers and packages on the server, then
 * check either the one entry written to Server.ActionLog or the server's object table. The
 * catalogue tests need no server objects and read only the seeded rows.
 */
using System;
using System.Linq;
using Valnonex.UEMConsole.BizLogic.Services.Actions.UEM;
using Valnonex.UEMConsole.BizLogic.Services.Empirum;
using Valnonex.UEMConsole.BizLogic.Services.ServiceStore;
using Valnonex.UEMConsole.Common.Models.Enums;
using Valnonex.UEMConsole.Contracts.Models.Actions.Empirum;
using Valnonex.UEMConsole.Contracts.Models.Enums.Empirum;
using Valnonex.UEMConsole.Contracts.Models.OperationsResults;
using Xunit;

namespace Valnonex.Tests.Part013
{
    public class DeviceJobTests : Part013Fixture
    {
        [Fact]
        public void DevicesActionsProvider_ActivateSendsTheChosenPartsToRunNow()
        {
            AddServerDevicesAndPackages();
            // The options JSON sets OS and Software but no rollout start; the expected log entry
            // shows that a missing start becomes WOL=runnow and that unnamed flags such as PXE
            // come out False.
            var result = new UEMDevicesActionsProvider(Container).ExecuteAction("activate", new[] { D1 }, "{\"OS\":true,\"Software\":false}");

            // One device in gives one result entry.
            Assert.Single(result);
            Assert.Equal("Activate Computer 1001 {WOL=runnow,OS=True,PXE=False,Software=False}", Server.ActionLog.Single());
        }

        [Fact]
        public void DevicesActionsProvider_DeactivateAtAGivenTime()
        {
            AddServerDevicesAndPackages();
            // With RolloutStartMode 1 and a RolloutStart, the WOL field in the log carries that
            // time in day.month.year hour:minute:second form instead of runnow.
            new UEMDevicesActionsProvider(Container).ExecuteAction("deactivate", new[] { D1 }, "{\"RolloutStart\":\"2026-05-03T14:30:00\",\"RolloutStartMode\":1}");
            Assert.Equal("Deactivate Computer 1001 {WOL=03.05.2026 14:30:00,OS=False,PXE=False,Software=False}", Server.ActionLog.Single());
        }

        [Fact]
        public void DevicesActionsProvider_DeleteRemovesTheServerComputer()
        {
            AddServerDevicesAndPackages();
            new UEMDevicesActionsProvider(Container).ExecuteAction("delete", new[] { D1 }, null);
            // The key is the client id the fixture gave PC-001 on the server, not the device's
            // Guid D1.
            Assert.False(Server.Objects.ContainsKey("1001"));
        }

        [Fact]
        public void DevicesActionsProvider_UnknownActionIsRefused()
        {
            // Assert.Throws demands exactly Exception, not a subclass, so the provider must refuse
            // an unknown action name with a plain Exception.
            Assert.Throws<Exception>(() => new UEMDevicesActionsProvider(Container).ExecuteAction("reboot", new[] { D1 }, null));
        }

        [Fact]
        public void EmpirumDeviceService_ActivateRefusesALocalScopeWithoutGroup()
        {
            // The device comes from the seeded service store; no server computers are added,
            // because Activate is expected to refuse the data before reaching the server.
            var device = new ServiceStoreDeviceService(Container).Get(D1.ToString());
            // The third argument is null while the scope is Local.
            var data = new EmpirumActivationDeviceData(EmpirumActionType.Activate, device, null, ActivationScope.Local, EmpirumActivationFlags.Inventory);
            Assert.Throws<Exception>(() => new EmpirumDeviceService(Container).Activate(data));
        }

        [Fact]
        public void EmpirumDeviceService_RefusesABadWolTime()
        {
            var device = new ServiceStoreDeviceService(Container).Get(D1.ToString());
            // Client scope is used here so that only the Wol text, which has no time part, can
            // cause the refusal.
            var data = new EmpirumActivationDeviceData(EmpirumActionType.Activate, device, null, ActivationScope.Client, EmpirumActivationFlags.Inventory) { Wol = "5.3.2026" };
            Assert.Throws<Exception>(() => new EmpirumDeviceService(Container).Activate(data));
        }

        [Fact]
        public void EmpirumDeviceService_ComputersAndTheirGroups()
        {
            var service = new EmpirumDeviceService(Container);
            // Arguments are name, domain, MAC address and a flag; the MAC read back by name shows
            // the properties reached the server object.
            var inserted = service.Insert("PC-9", "CORP", "00:99", true);
            Assert.Equal(OperationResultStatus.Success, inserted.OperationResultStatus);
            Assert.Equal("00:99", service.GetByName("PC-9").Value.MACAddress);
            // Exactly one computer, because the fixture emptied the server and nothing else was
            // added.
            Assert.Single(service.GetAll().Value);

            // A group object is created straight on the server and its returned id serves as the
            // parent for the relation calls.
            var groupId = Server.Add("Group", "G", "P", new System.Collections.Generic.Dictionary<string, string>());
            Assert.Equal(OperationResultStatus.Success, service.InsertRelationToParent(new[] { inserted.Value.Id }, groupId, ModelType.ASSIGNMENTGROUP).OperationResultStatus);
            Assert.Equal("PC-9", service.GetByParent(groupId, ModelType.ASSIGNMENTGROUP).Value.Single().Name);
            Assert.Equal(OperationResultStatus.Success, service.DeleteRelationFromParent(new[] { inserted.Value.Id }, groupId, ModelType.ASSIGNMENTGROUP).OperationResultStatus);
            // After the relation is deleted, the group has no computers, while the computer itself
            // still exists until the next step.
            Assert.Empty(service.GetByParent(groupId, ModelType.ASSIGNMENTGROUP).Value);

            Assert.Equal(OperationResultStatus.Success, service.Delete(inserted.Value.Id).OperationResultStatus);
            // Deleting an id that is already gone returns an Error status instead of throwing.
            Assert.Equal(OperationResultStatus.Error, service.Delete(inserted.Value.Id).OperationResultStatus);
        }

        [Fact]
        public void EmpirumDeviceService_RelationsOnlyToAssignmentGroups()
        {
            // A parent type other than ASSIGNMENTGROUP throws.
            Assert.Throws<Exception>(() => new EmpirumDeviceService(Container).InsertRelationToParent(new[] { "1" }, "g", ModelType.Client));
            // An empty id list with a valid parent type yields Warning, not Success or an
            // exception.
            Assert.Equal(OperationResultStatus.Warning, new EmpirumDeviceService(Container).InsertRelationToParent(new string[0], "g", ModelType.ASSIGNMENTGROUP).OperationResultStatus);
        }

        [Fact]
        public void Endpoint_GetClientIdFindsTheComputerByNameAndDomain()
        {
            AddServerDevicesAndPackages();
            // The endpoint takes no container; the test expects it to reach the server configured
            // by the fixture.
            var endpoint = new EmpirumEndpointService();
            Assert.Equal(1001, endpoint.GetClientId("PC-001", "CORP"));
            // The same name under another domain gives null, so both name and domain must match.
            Assert.Null(endpoint.GetClientId("PC-001", "OTHER"));
        }

        [Fact]
        public void DeviceCatalogue_MergesRecordsWithTheSameSerialNumber()
        {
            // Passing null to GetMerged merges the whole catalogue; seed records that share a
            // serial number come back as one entry.
            var merged = new ServiceStoreDeviceService(Container).GetMerged(null).ToList();

            Assert.Equal(3, merged.Count);
            var pc = merged.Single(d => d.SerialNumber == "SN1");
            Assert.Equal("PC-001", pc.Name);
            Assert.Equal("Latitude", pc.Model);
            // The merged SN1 entry takes name and model from its source records and reports the
            // Composite management type.
            Assert.Equal(Valnonex.UEMConsole.Domain.Models.Enums.UEMManagementSystemTypeDomain.Composite, pc.ManagementTypeValue);
        }

        [Fact]
        public void DeviceCatalogue_GetByIdsAndWhereExpression()
        {
            var service = new ServiceStoreDeviceService(Container);
            // Both ids are found, one per returned device.
            Assert.Equal(2, service.Get(new[] { D1.ToString(), D3.ToString() }).Count());
            // The filter text is a where expression over device columns; only Phone-1 has the
            // Android platform.
            Assert.Equal("Phone-1", service.GetByWhereExpression("OSPlatform = 'Android'").Single().Name);
            // An unknown id returns null rather than throwing.
            Assert.Null(service.Get(Guid.NewGuid().ToString()));
        }
    }
}
