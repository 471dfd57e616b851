/*
 * Tests the mobile device actions of the fixture's service against seeded devices that differ in
 * MDM management and location. Actions on a managed device with a known location go as far as the
 * device service proxy, where they stop with an exception. A device that is not managed, or has no
 * usable location, fails and gets one journal entry with action 301, while successful local
 * actions journal 300. SetMobileDeviceActivity with a provider flag starts a connector workflow
 * instead of acting itself. The file also checks device lookup and the unsupported-action list by
 * provider and OS.
 */
using System;
using System.Linq;
using talnerex.SPS.Contracts.AssetManager.DataContracts;
using Valnonex.Services.Workflow;
using Xunit;

namespace Valnonex.Tests.Part006
{
    public class DeviceActionTests : Part006Fixture
    {
        // an MDM device with a 5.17 location goes up to the AirWatch proxy; no journal entry then
        [Fact]
        public void LockDevice_reaches_the_device_service_proxy()
        {
            // The call is expected to end in an exception at the proxy, which Record.Exception
            // captures instead of failing the test.
            var ex = Record.Exception(() => Service.LockDevice(D1));
            AssertStoppedAtProxy(ex, "MobileDeviceService");
            Assert.Empty(Journal(D1));
        }

        [Fact]
        public void CorporateWipe_on_a_6_1_location_uses_the_6_1_device_service()
        {
            var ex = Record.Exception(() => Service.CorporateWipe(D2));
            // The location's version decides which device service namespace the action goes to.
            AssertStoppedAtProxy(ex, "V_6_1.MobileDeviceService");
        }

        [Fact]
        public void Action_on_a_device_not_managed_by_MDM_fails_with_a_journal_entry_and_keeps_enrolment()
        {
            // The failed wipe returns false, writes exactly one journal entry and leaves the
            // device enrolled.
            Assert.False(Service.FullWipe(D3));
            var entry = Assert.Single(Journal(D3));
            Assert.Equal(301, entry.Action);
            Assert.Equal(U1, entry.Creator);
            Assert.Equal(2, (int)entry.Parameters["operationName"]);
            // The deviceName parameter holds a Guid, not text.
            Assert.Equal(Id("8a01", 3), (Guid)entry.Parameters["deviceName"]);
            Assert.Equal(1, Convert.ToInt32(Sql("SELECT IsEnrolled FROM SPSAssetClassMobile WHERE [Expression-ObjectID] = @id", D3).Rows[0][0]));
        }

        [Fact]
        public void SendMessage_that_fails_journals_the_message_text()
        {
            Assert.False(Service.SendMessage(D3, "Please return the phone"));
            var entry = Assert.Single(Journal(D3));
            Assert.Equal(301, entry.Action);
            // The message text is kept in the entry's parameters, so it can be read back after the
            // send fails.
            Assert.Equal("Please return the phone", (string)entry.Parameters["message"]);
        }

        [Fact]
        public void Device_without_location_or_with_an_unknown_location_fails_without_contacting_a_server()
        {
            // Both calls fail before any server is contacted, and each device gets its own single
            // 301 entry.
            Assert.False(Service.ClearPasscode(D4));
            Assert.False(Service.ClearPasscode(D5));
            Assert.Equal(301, Assert.Single(Journal(D4)).Action);
            Assert.Equal(301, Assert.Single(Journal(D5)).Action);
        }

        [Fact]
        public void Action_needs_a_known_device()
        {
            Assert.Throws<ArgumentNullException>(() => Service.LockDevice(Guid.Empty));
            Assert.Throws<ArgumentException>(() => Service.LockDevice(Guid.NewGuid()));
        }

        [Fact]
        public void SetMobileDeviceActivity_with_a_connector_provider_starts_its_workflow()
        {
            // StartedWorkflows is shared across tests, so only the entries added after this count
            // are examined.
            int before = WorkflowFactoryAsync.StartedWorkflows.Count;
            Guid config = Guid.NewGuid();
            // The first provider flag selects the AirWatch connector workflow and the second the
            // Silverback one. Both calls return true without a journal entry.
            Assert.True(Service.SetMobileDeviceActivity(D1, MobileDeviceManagementAction.FullWipe, null, true, false, config, "secret"));
            Assert.True(Service.SetMobileDeviceActivity(D1, MobileDeviceManagementAction.Lock, null, false, true, config, "secret"));

            var started = WorkflowFactoryAsync.StartedWorkflows.Skip(before).ToList();
            Assert.Equal(new[] { "Connectors.AirWatch.DeviceActions", "Connectors.Silverback.DeviceActions" }, started.Select(s => s.WorkflowName));
            Assert.Equal(D1, started[0]["DeviceObjectId"]);
            Assert.Equal(MobileDeviceManagementAction.FullWipe, started[0]["Action"]);
            // The configuration id passed in arrives inside the ConnectorRunInfo argument.
            Assert.Equal(config, ((talnerex.SPS.Connectors.ConnectorRunInfo)started[0]["ConfigurationInfo"]).ConfigurationId);
            Assert.Empty(Journal(D1));
        }

        [Fact]
        public void SetMobileDeviceActivity_without_provider_runs_the_action_itself()
        {
            // Without provider flags the service runs the action itself: it fails for the
            // unmanaged device (301) and succeeds for Locate (300). Unlike LockDevice, an empty
            // device id returns true here instead of throwing.
            Assert.False(Service.SetMobileDeviceActivity(D3, MobileDeviceManagementAction.Lock, null, false, false, Guid.Empty, null));
            Assert.True(Service.SetMobileDeviceActivity(D1, MobileDeviceManagementAction.Locate, null, false, false, Guid.Empty, null));
            Assert.True(Service.SetMobileDeviceActivity(Guid.Empty, MobileDeviceManagementAction.FullWipe, null, false, false, Guid.Empty, null));
            Assert.Equal(301, Assert.Single(Journal(D3)).Action);
            Assert.Equal(300, Assert.Single(Journal(D1)).Action);
        }

        [Fact]
        public void RetrieveCurrentInfo_and_LocateDeviceOnMap_journal_a_success()
        {
            Assert.True(Service.RetrieveCurrentInfo(D1));
            Assert.True(Service.LocateDeviceOnMap(D1));
            var entries = Journal(D1);
            Assert.Equal(2, entries.Count);
            Assert.All(entries, e =>
            {
                Assert.Equal(300, e.Action);
                Assert.Equal(0, (int)e.Parameters["operationName"]);
                Assert.Equal(Id("8a01", 1), (Guid)e.Parameters["deviceName"]);
                Assert.Null(e.Parameters["message"]);
            });
        }

        [Fact]
        public void GetMobileDeviceById_reads_name_MDM_id_location_and_lower_case_OS()
        {
            MobileDeviceInfo info = Service.GetMobileDeviceById(D1);
            Assert.Equal("Phone-Sales-1", info.Name);
            Assert.Equal(101, info.ID);
            Assert.Equal(L1, info.LocationID);
            Assert.Equal("android", info.OSName);
            Assert.Equal(D1, info.ObjectID);

            // An unknown id returns an info object with an empty ObjectID rather than null or an
            // exception.
            MobileDeviceInfo missing = Service.GetMobileDeviceById(Guid.NewGuid());
            Assert.Equal(Guid.Empty, missing.ObjectID);
        }

        [Fact]
        public void GetNotSupportedActions_by_provider_and_OS()
        {
            // With the first flag and "ios", actions 0, 5 and 8 are unsupported. With the second
            // flag, "android" gives 0 and 5 but "Android" adds 8, so the OS match is
            // case-sensitive. No flags gives only 8, and the second flag with a null OS throws
            // NullReferenceException.
            Assert.Equal(new[] { 0, 5, 8 }, Service.GetNotSupportedActions(true, false, "ios"));
            Assert.Equal(new[] { 0, 5 }, Service.GetNotSupportedActions(false, true, "android"));
            Assert.Equal(new[] { 0, 5, 8 }, Service.GetNotSupportedActions(false, true, "Android"));
            Assert.Equal(new[] { 8 }, Service.GetNotSupportedActions(false, false, null));
            Assert.Throws<NullReferenceException>(() => Service.GetNotSupportedActions(false, true, null));
        }
    }
}
