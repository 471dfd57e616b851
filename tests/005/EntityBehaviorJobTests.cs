/*
 * Saves records through the generic record repository and checks what the entity behaviours do on
 * save. For the global configuration, a save from the licence settings dialog cleans the status
 * list, stores an encrypted token taken from the dialog payload, turns IP ranges into numbers and
 * changes engine state, while a save from any other dialog keeps the values as entered. For
 * licence pools, a valid save is stored and passed to the licence manager as one step, and an
 * invalid one is refused with nothing stored and no steps.
 */
using System;
using System.Linq;
using talnerex.SPS.Security.Cryptography;
using Valnonex.Contracts.Common.Security;
using Valnonex.Engines.Contracts.Services;
using Valnonex.Contracts.LicenseManagement;
using Valnonex.Hosting.Contracts;
using Valnonex.LicenseManager.BizLogic.Entites;
using Valnonex.Pandora.Contracts;
using Valnonex.Pandora.Contracts.Dialog;
using Valnonex.Persistence.Contracts;
using Xunit;

namespace Valnonex.Tests.Part005
{
    /// <summary>The entity behaviours on save (here the global licence settings dialog and the licence pool).</summary>
    public class EntityBehaviorJobTests : Part005Fixture
    {
        private static readonly Guid G1 = new Guid("05000000-0000-4000-8f00-000000000031");
        private static readonly Guid LP1 = new Guid("05000000-0000-4000-8f00-000000000081");
        private static readonly Guid LP2 = new Guid("05000000-0000-4000-8f00-000000000088");
        private static readonly Guid OU2 = new Guid("05000000-0000-4000-8f00-000000000002");
        /// <summary>
        /// Only a save whose DialogActionContext names this dialog gets the settings processing;
        /// the second test passes a new Guid and sees none of it.
        /// </summary>
        private static readonly Guid SettingsDialog = new Guid("89e2f801-6513-c3ef-040e-08d500bea7e8");
        private const string Lm = "SPSGlobalConfigurationClassLicenseManagement";

        private IRecordRepository<DbRecord> GlobalConfiguration() => Repository("SPSGlobalConfigurationType");

        private IRecordRepository<DbRecord> Repository(string typeName)
        {
            // A new User with a fresh UserId is registered as the container's profile before the
            // repository is resolved by type name.
            Container.RegisterInstance<IPandoraUserProfile>(new User { UserId = Guid.NewGuid() });
            return Container.Get<IGenericRecordRepositoryProvider>().GetRepository(typeName);
        }

        [Fact]
        public void SettingsDialogSave_NumbersIpRanges_KeepsStatus0With160_EncryptsToken_SwitchesEngines()
        {
            IRecordRepository<DbRecord> repository = GlobalConfiguration();
            DbRecord record = repository.Get(G1);
            // Worked example: "160,5,x,5" is saved as "160,5,0". The non-number and the duplicate
            // 5 are dropped, and 0 is added.
            record.Adapter.SetValue(Lm, "RelevantForSoftwareStatuses", "160,5,x,5");
            record.Adapter.SetValue(Lm, "UseComplianceReconciliationWorkflow", true);
            record.Adapter.SetValue(Lm, "RemoteUsageNetworkCredentialsUser", "svc");
            // A range added through the typed fragment lands in the network settings fragment that
            // is read back by name below.
            var range = record.Adapter.GetMultiFragment<NetworkRange>().Add();
            range.Adapter.SetValue("StartIPAddress", "10.0.0.1");
            range.Adapter.SetValue("EndIPAddress", "10.0.1.0");

            // The token arrives only in the dialog payload JSON under RemoteUsageAPITokenUI and is
            // stored encrypted as RemoteUsageAPIToken.
            repository.Modify(ref record, new DialogActionContext(SettingsDialog, "{\"RemoteUsageAPITokenUI\":\"t0ken\"}"));

            DbRecord saved = repository.Get(G1);
            Assert.Equal("160,5,0", saved.Adapter.GetValue<string>(Lm, "RelevantForSoftwareStatuses"));
            string token = saved.Adapter.GetValue<string>(Lm, "RemoteUsageAPIToken");
            Assert.Equal("t0ken", new SymmetricCryptographer("<ENCRYPTION_KEY>").Decrypt(token));
            // Setting a credentials user does not make the save store a password.
            Assert.Null(saved.Adapter.GetValue<string>(Lm, "RemoteUsageNetworkCredentialsPassword"));
            var savedRange = saved.Adapter.GetMultiFragment("SPSGlobalConfigurationClassNetworkSettings").Single();
            Assert.Equal(0x0A000001, savedRange.Adapter.GetValue<int>("StartIPAddressNum"));
            Assert.Equal(0x0A000100, savedRange.Adapter.GetValue<int>("EndIPAddressNum"));
            var engines = (EngineService)Container.Get<IEngineService>();
            // The save changes engine state: one engine is enabled and another is run exactly
            // once.
            Assert.True(engines.IsEnabled(new Guid("e21c6c2c-cc4f-ce02-0daf-08d7635be0d5")));
            Assert.Equal(1, engines.RunCount(new Guid("4bc20223-fec1-e111-15aa-70f1a151ae71")));
        }

        [Fact]
        public void SaveFromAnotherDialog_LeavesSettingsAsEntered()
        {
            IRecordRepository<DbRecord> repository = GlobalConfiguration();
            DbRecord record = repository.Get(G1);
            record.Adapter.SetValue(Lm, "RelevantForSoftwareStatuses", "0,5");

            repository.Modify(ref record, new DialogActionContext(Guid.NewGuid(), "{\"RemoteUsageAPITokenUI\":\"t0ken\"}"));

            DbRecord saved = repository.Get(G1);
            // Without the settings dialog the list keeps its 0 and 5 as entered, and the payload
            // token is not stored.
            Assert.Equal("0,5", saved.Adapter.GetValue<string>(Lm, "RelevantForSoftwareStatuses"));
            Assert.Null(saved.Adapter.GetValue<string>(Lm, "RemoteUsageAPIToken"));
        }

        [Fact]
        public void LicensePoolSave_WithOUsLocationAndCostCenter_IsStoredAndHandedToTheEngine()
        {
            IRecordRepository<DbRecord> repository = Repository(LicensePoolRecord.TypeName);
            var record = (LicensePoolRecord)repository.Get(LP2);
            record.LicensePoolBase.Name = "LP2b";

            repository.Modify(record);

            var saved = (LicensePoolRecord)repository.Get(LP2);
            Assert.Equal("LP2b", saved.LicensePoolBase.Name);
            // The pool's usage org units survive the save unchanged, and the licence manager step
            // runs once.
            Assert.Equal(new[] { OU2 }, saved.LicensePoolBase.UsageOrgUnits);
            Assert.Equal(new[] { "LicenseManager.ApplyLicensePoolChanges" }, Steps);
        }

        [Fact]
        public void LicensePoolSave_WithoutLocationAndCostCenter_IsRefused()
        {
            IRecordRepository<DbRecord> repository = Repository(LicensePoolRecord.TypeName);
            var record = (LicensePoolRecord)repository.Get(LP1);
            record.LicensePoolBase.Name = "LP1b";

            var error = Assert.Throws<LicenseManagerException>(() => repository.Modify(record));

            // Both validation keys appear in one message; the name is not stored and no engine
            // step is recorded.
            Assert.Contains("Validate.Error2! Validate.Error3!", error.Message);
            Assert.Equal("LP1", ((LicensePoolRecord)repository.Get(LP1)).LicensePoolBase.Name);
            Assert.Empty(Steps);
        }

        /// <summary>
        /// A DbFragment bound to the network settings fragment name, so
        /// GetMultiFragment&lt;NetworkRange&gt;().Add() adds a row there.
        /// </summary>
        private sealed class NetworkRange : DbFragment
        {
            public NetworkRange() : base("SPSGlobalConfigurationClassNetworkSettings")
            {
            }
        }

        /// <summary>
        /// A minimal user profile: ParticipantId mirrors UserId, and the other members return empty
        /// or default values.
        /// </summary>
        private sealed class User : IPandoraUserProfile
        {
            public Guid UserId { get; set; }
            public bool IsAdmin { get; set; }
            public string[] Roles { get; set; } = new string[0];
            public Guid OrgUnit { get; set; }
            public Guid Location { get; set; }
            public Guid ParticipantId => UserId;
            public string ParticipantName => "Doe";
            public bool IsDevelopmentMode { get; set; }
            public bool IsM42User { get; set; }
            public bool IsCustomizationMode { get; set; }
            public UserInfo GetInteractiveUserInfo(Guid userId = default(Guid)) => null;
            public void SaveInteractiveUserInfo(UserInfo info) { }
            public CalendarEntryInfo[] GetCalendarEntries(DateTime? dateFrom, DateTime? dateTo) => new CalendarEntryInfo[0];
            public bool IsNewLook() => true;
        }
    }
}
