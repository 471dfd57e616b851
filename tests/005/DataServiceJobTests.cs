/*
 * Calls the licence manager's data services directly against the seeded database: org unit
 * tenancy, fingerprint classification, LIS update notifications and sessions, software library
 * access, licence requirement confirmation, status and trend, and SaaS management. Each test
 * checks the outcome in one of three ways: SQL reads on the class-base tables through the Value
 * and Application helpers, the fixture's Steps list of engine calls, or the exception thrown. Some
 * tests first build their own table with SqlDb.RunScript, so the service reads rows that the test
 * chose.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Net;
using System.Threading;
using Stubs.Data;
using talnerex.LicenseManager.BizLogic.Common.DataContracts;
using talnerex.LicenseManager.BizLogic.Components.LicenseDemand;
using talnerex.LicenseManager.LIS.Common.DataContracts;
using talnerex.SPS.Licensing;
using Valnonex.Common;
using Valnonex.Contracts.Common;
using Valnonex.Contracts.LicenseManagement.DataContracts;
using Valnonex.Contracts.LicenseManagement.ServiceContracts;
using Valnonex.Hosting.Contracts;
using Valnonex.LicenseManager.BizLogic.Services;
using Xunit;

namespace Valnonex.Tests.Part005
{
    public class DataServiceJobTests : Part005Fixture
    {
        /// <summary>
        /// Object ids of rows the tests expect in the seed; the last group of digits tells them
        /// apart.
        /// </summary>
        private static readonly Guid OU1 = new Guid("05000000-0000-4000-8f00-000000000001");
        private static readonly Guid OU2 = new Guid("05000000-0000-4000-8f00-000000000002");
        private static readonly Guid F1 = new Guid("05000000-0000-4000-8f00-000000000011");
        private static readonly Guid F2 = new Guid("05000000-0000-4000-8f00-000000000012");
        private static readonly Guid C1 = new Guid("05000000-0000-4000-8f00-000000000021");
        private static readonly Guid Software = new Guid("05000000-0000-4000-8f00-000000000031");
        private static readonly Guid U1 = new Guid("05000000-0000-4000-8f00-000000000095");
        private static readonly Guid U2 = new Guid("05000000-0000-4000-8f00-000000000096");
        /// <summary>
        /// A1 sits in a different id group from the rows above; it is the application that
        /// background linking should give to usage U1, while U2 gets none.
        /// </summary>
        private static readonly Guid A1 = new Guid("05000000-0000-4000-8e00-000000000097");

        [Fact]
        public void TenancyIsEnabledForUnitsThatAreNoTenantYet()
        {
            // Enabling OU1 alone succeeds and writes IsTenant = 1 on its org unit row.
            new LcmMultiTenancyDataService().Enable(new[] { OU1 });

            Assert.Equal(1, Value<int>("SELECT IsTenant FROM SPSOrgUnitClassBase WHERE [Expression-ObjectID] = @id", OU1));
        }

        [Fact]
        public void TenancyRequestIsRefusedAsAWholeWhenOneUnitIsAlreadyInTheState()
        {
            // Adding OU2 to the same request makes the whole call throw. The check on OU1 below
            // shows that no unit of a refused request is written, not even the one that would pass
            // alone.
            Assert.Throws<PandoraException>(() => new LcmMultiTenancyDataService().Enable(new[] { OU1, OU2 }));

            Assert.Equal(0, Value<int>("SELECT IsTenant FROM SPSOrgUnitClassBase WHERE [Expression-ObjectID] = @id", OU1));
        }

        [Fact]
        public void UnitWithATenantForItCannotBecomeATenant()
        {
            var service = new LcmMultiTenancyDataService();

            // The validation returns an error key for a unit it refuses and an empty string for
            // one it accepts.
            Assert.Equal("ValidationError2", service.ValidateOUs2BeCompanyCode(new[] { OU1 }));
            Assert.Equal(string.Empty, service.ValidateOUs2BeCompanyCode(new[] { OU2 }));
        }

        [Fact]
        public void FingerprintsAreAssignedResetAndIgnored()
        {
            var service = new FingerprintDataService();

            // Reason 0 with a software id assigns that software to every listed fingerprint.
            service.ClassifyFingerprints(Software, new[] { F1, F2 }, 0);
            Assert.Equal(Software, Value<Guid>("SELECT Software FROM SPSApplicationClassBase WHERE [Expression-ObjectID] = @id", F2));
            // Guid.Empty with reason 0 clears F1's Software (read back as DBNull below);
            // Guid.Empty with reason 4 stores IgnoreReason 4 on F2.
            service.ClassifyFingerprints(Guid.Empty, new[] { F1 }, 0);
            service.ClassifyFingerprints(Guid.Empty, new[] { F2 }, 4);

            Assert.Equal(DBNull.Value, Value<object>("SELECT Software FROM SPSApplicationClassBase WHERE [Expression-ObjectID] = @id", F1));
            Assert.Equal(4, Value<int>("SELECT IgnoreReason FROM SPSApplicationClassBase WHERE [Expression-ObjectID] = @id", F2));
            // A software id together with a non-zero ignore reason is refused.
            Assert.Throws<PandoraException>(() => service.ClassifyFingerprints(Software, new[] { F1 }, 4));
        }

        [Fact]
        public void LisUpdateNotificationFollowsTheUpdateOfTheConnector()
        {
            // The manager comes from the container so the test sees the same processes the service
            // creates.
            var manager = ContainerFactory.Resolver.Get<IBackgroundProcessManager>();
            var service = new LisUpdateNotificationService(manager);

            // Two starts for one connector: the connector row keeps only the latest operation id,
            // and the first process is gone afterwards.
            Guid first = service.StartOperation(C1);
            Guid second = service.StartOperation(C1);
            service.ReportProgress(new LisUpdateProgressChangedInfo { ConfigurationId = C1, State = LisUpdateProgressState.OnProcess, ProgressPercentage = 50 });
            // Progress at 50 percent leaves the current process unfinished; only the Finished
            // state below completes it.
            Assert.False(manager.GetProcess(second).IsFinished);
            service.ReportProgress(new LisUpdateProgressChangedInfo { ConfigurationId = C1, State = LisUpdateProgressState.Finished });

            Assert.Null(manager.GetProcess(first));
            Assert.Equal(second, Value<Guid>("SELECT OperationId FROM SPSLisUpdateConnectorConfigurationClassBase WHERE [Expression-ObjectID] = @id", C1));
            Assert.True(manager.GetProcess(second).IsFinished);
        }

        [Fact]
        public void LisUpdateExchangeOpensSessionsAndIsRefusedWithoutACertificate()
        {
            var service = new LisUpdateService();

            // The seed has no certificate, so CertificateId is null; the target version also comes
            // from the seed.
            LisUpdateRequestInfo info = service.GetLisUpdateRequestInfo();
            string session = service.OpenSession();

            Assert.Null(info.CertificateId);
            Assert.Equal("2025.1", info.TargetProductVersion);
            // Opening a session needs no certificate, but each exchange inside it throws
            // CertificateInvalidException.
            Assert.Throws<CertificateInvalidException>(() => service.DownloadLisPackage(session, 0, 0, new System.IO.MemoryStream()));
            Assert.Throws<CertificateInvalidException>(() => service.DownloadUserData(session, new LisUserDataContext()));
            Assert.Throws<CertificateInvalidException>(() => service.AcknowledgeUserData(session, new LisUserDataContext()));
            service.CloseSession(session);
            // A session id can be closed once; a second close throws.
            Assert.Throws<InvalidOperationException>(() => service.CloseSession(session));
        }

        [Fact]
        public void SoftwareLibraryIsClosedWithoutACatalogueCertificate()
        {
            // The stub server holds the file, so the refusal below comes from the missing
            // certificate and not from a missing document.
            Stubs.Servers.LisLibraryServer.Current.Files["guide.pdf"] = new byte[] { 1, 2, 3 };
            // The type is looked up by name in LisUpdateService's assembly, and Activator with
            // nonPublic true builds it through its parameterless constructor, public or not.
            var service = (ISoftwareLibraryService)Activator.CreateInstance(typeof(LisUpdateService).Assembly.GetType("Valnonex.LicenseManager.BizLogic.Services.SoftwareLibraryService"), true);

            Assert.Null(service.GetLicenseLibrary(Software));
            var error = Assert.Throws<WebException>(() => service.DownloadLibraryDocument("http://127.0.0.1:18415/api/libraryinfo", "guide.pdf"));
            // The WebException carries the server's HttpWebResponse, whose status shows the
            // refusal.
            Assert.Equal(HttpStatusCode.Unauthorized, ((HttpWebResponse)error.Response).StatusCode);
        }

        [Fact]
        public void LicenseRequirementsAreConfirmedAndConsolidatedByTheEngine()
        {
            var service = new LicenseRequirementDataService();
            Guid[] demands = { Guid.NewGuid(), Guid.NewGuid() };

            // Each call becomes one LicenseDemandManager step carrying the demand count (2 here):
            // Accept maps to ApproveDemands, Reject to DenyDemands, Ignore to IgnoreDemands,
            // ExceptFromCalculation to ResetIgnoredDemands. The reason texts do not appear in the
            // steps.
            service.ConfirmDemands(demands, LicenseRequirementConfirmationAction.Accept, "ok");
            service.ConfirmDemands(demands, LicenseRequirementConfirmationAction.Reject, "no");
            service.ConsolidateLicenseRequirement(new LicenseRequirementConsolidationInfo { Action = LicenseRequirementConsolidationAction.Ignore, ObjectIDs = demands, Reason = "dup" });
            service.ConsolidateLicenseRequirement(new LicenseRequirementConsolidationInfo { Action = LicenseRequirementConsolidationAction.ExceptFromCalculation, ObjectIDs = demands });

            Assert.Equal(new[]
            {
                "LicenseDemandManager.ApproveDemands(2)", "LicenseDemandManager.DenyDemands(2)",
                "LicenseDemandManager.IgnoreDemands(2)", "LicenseDemandManager.ResetIgnoredDemands(2)",
            }, Steps);
        }

        [Fact]
        public void IgnoredDemandsGiveTheirSharedBaseDemandAlsoWithoutReason()
        {
            // Two ignored demands with NULL reasons that share one BaseDemand, so the result can
            // show a common base demand without any reason.
            SqlDb.RunScript("CREATE TABLE LCMLicenseDemandClassBase (ID UNIQUEIDENTIFIER PRIMARY KEY, [Expression-ObjectID] UNIQUEIDENTIFIER, Ignored BIT, IgnoreReason NVARCHAR(200), BaseDemand UNIQUEIDENTIFIER);"
                + "INSERT INTO LCMLicenseDemandClassBase VALUES ('05000000-0000-4000-8e00-0000000000d1', '05000000-0000-4000-8f00-0000000000d1', 1, NULL, '05000000-0000-4000-8f00-0000000000d0'),"
                + " ('05000000-0000-4000-8e00-0000000000d2', '05000000-0000-4000-8f00-0000000000d2', 1, NULL, '05000000-0000-4000-8f00-0000000000d0');");

            IgnoreDemandsInfo info = new LicenseRequirementDataService().GetIgnoreDemandInfo(new[] { new Guid("05000000-0000-4000-8f00-0000000000d1"), new Guid("05000000-0000-4000-8f00-0000000000d2") });

            Assert.Equal(new Guid("05000000-0000-4000-8f00-0000000000d0"), info.BaseDemandID);
            Assert.Null(info.Reason);
        }

        [Fact]
        public void ProcessingStatusShowsTheQueueAndARunningReconciliation()
        {
            var service = new LicenseRequirementDataService();
            // With no reconciliation held, the status shows the seeded queue of 3 and the state
            // Processing.
            LicenseRequirementsProcessingStatus idle = service.GetProcessingStatus();
            Assert.Equal(3, idle.QueueSize);
            Assert.Equal(ProcessingState.Processing, idle.State);
            Assert.False(idle.ReconciliationWfRunning);

            // A new manager instance taking the lock is enough for the service to report a running
            // reconciliation, so the lock is shared beyond the instance. It is released in finally
            // so that a failed assert does not leave it held.
            var holder = new ReconciliationWorkflowManager(new ReconciliationParam());
            holder.TryLock();
            try
            {
                LicenseRequirementsProcessingStatus status = service.GetProcessingStatus();
                Assert.Equal(ProcessingState.Processing, status.State);
                Assert.True(status.ReconciliationWfRunning);
            }
            finally
            {
                holder.ReleaseLock();
            }
        }

        [Fact]
        public void RequirementTrendCountsDemandsOfLicensedSoftwarePerDayOfTheLast30Days()
        {
            // Two demands for one software two days ago, one for it 40 days ago and one for a
            // random software today. Only the two recent ones count, giving a single entry with
            // Value 2.
            SqlDb.RunScript("CREATE TABLE LCMLicenseDemandClassBase (ID UNIQUEIDENTIFIER PRIMARY KEY, Software UNIQUEIDENTIFIER, CreateDate DATETIME);"
                + "INSERT INTO LCMLicenseDemandClassBase (ID, Software, CreateDate) VALUES (NEWID(), '05000000-0000-4000-8e00-000000000041', datetime('now', 'localtime', '-2 days')),"
                + " (NEWID(), '05000000-0000-4000-8e00-000000000041', datetime('now', 'localtime', '-2 days')),"
                + " (NEWID(), '05000000-0000-4000-8e00-000000000041', datetime('now', 'localtime', '-40 days')), (NEWID(), NEWID(), datetime('now', 'localtime'));");
            // Uses local time to match the localtime modifier in the inserted dates.
            DateTime day = DateTime.Now.AddDays(-2);

            LicenseRequirementTrendInfo trend = Assert.Single(new LicenseRequirementDataService().GetLicensesRequirementTrend());

            Assert.Equal(new[] { day.Year, day.Month, day.Day, 2 }, new[] { trend.Year, trend.Month, trend.Day, trend.Value });
        }

        [Fact]
        public void SaaSManagementIsRefusedWithoutItsCertificate()
        {
            var service = new SaaSManagementService();

            // UpdateApplications throws the certificate error directly, while ImportApplications
            // wraps it as the InnerException of an InvalidOperationException.
            Assert.Throws<CertificateInvalidException>(() => service.UpdateApplications(new SaaSApplicationUpdateRecord { ObjectIDs = new[] { Guid.NewGuid() } }));
            var import = Assert.Throws<InvalidOperationException>(() => service.ImportApplications(new[] { new SaaSApplicationRecord { ID = "a1" } }));
            Assert.IsType<CertificateInvalidException>(import.InnerException);
        }

        [Fact]
        public void SaaSActivateLinksTheUsagesToTheirApplicationsInTheBackground()
        {
            ((SaaSManagementService)Container.Get<ISaaSManagementService>()).Activate();

            // Activate links the usages on another thread, so the test polls for up to 10000 ms
            // until U1's Application is no longer DBNull.
            Assert.True(SpinWait.SpinUntil(() => Application(U1) is Guid, 10000));
            Assert.Equal(A1, Application(U1));
            Assert.IsType<DBNull>(Application(U2));
        }

        /// <summary>
        /// Raw first cell for the usage; DBNull while no application is linked.
        /// </summary>
        private static object Application(Guid usage)
            => SqlDb.Query("SELECT Application FROM SCIApplicationUsageClassBase WHERE [Expression-ObjectID] = @id", new Dictionary<string, object> { { "@id", usage } }).Rows[0][0];

        private static T Value<T>(string sql, Guid id)
            => (T)Convert.ChangeType(SqlDb.Query(sql, new Dictionary<string, object> { { "@id", id } }).Rows[0][0], typeof(T) == typeof(object) ? typeof(object) : typeof(T));
    }
}
