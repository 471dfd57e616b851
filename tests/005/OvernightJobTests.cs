/*
 * Drives the overnight license-manager run and each background worker service it relies on, and
 * checks the effect through the engine steps the fixture records. The combined test first holds
 * the reconciliation lock to show that activation records nothing while the lock is taken. It then
 * releases the lock, checks the relative order of steps in a full run and checks the async
 * operation row. The other tests activate the demand, import, assignment and recovery workers one
 * at a time. Two of them hold a named mutex on a background thread to show that a worker skips its
 * run.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Stubs.Data;
using talnerex.LicenseManager.BizLogic.Common.DataContracts;
using talnerex.LicenseManager.BizLogic.Common.ServiceContracts;
using talnerex.LicenseManager.BizLogic.Components.LicenseDemand;
using Valnonex.Hosting.Contracts;
using Valnonex.LicenseManager.BizLogic.Services;
using Xunit;

namespace Valnonex.Tests.Part005
{
    public class OvernightJobTests : Part005Fixture
    {
        /// <summary>
        /// One test for both runs: the notification of the overnight run is kept by the service
        /// across runs, so both must see the same database.
        /// </summary>
        [Fact]
        public void OvernightRunStopsWhileTheReconciliationIsLockedThenActivatesTheEnginesInOrder()
        {
            var service = (LicenseManagerService)ContainerFactory.Resolver.Get<ILicenseManagerService>();
            var holder = new ReconciliationWorkflowManager(new ReconciliationParam { FullScope = false });
            // TryLock on this non-full-scope manager takes the reconciliation lock before the
            // overnight run starts.
            Assert.True(holder.TryLock());
            service.Activate();
            // While the lock is held, the run records no step at all.
            Assert.Empty(Steps);
            // A second manager, built with default parameters, is refused the same lock while the
            // first one holds it.
            Assert.False(new ReconciliationWorkflowManager(new ReconciliationParam()).TryLock());
            holder.ReleaseLock();

            service.Activate();

            string[] steps = Steps;
            // Only the relative order of pairs of steps is asserted, so other steps may run in
            // between.
            Assert.True(Array.IndexOf(steps, "RecoveryObjectsManager.RemoveInvalidDemands") < Array.IndexOf(steps, "ImportedLicensesProcessor.Execute"));
            Assert.True(Array.IndexOf(steps, "LicenseClassification.ProcessUnclassifiedLicenses") < Array.IndexOf(steps, "ADDemandsManager.RemoveInvalidDemands"));
            // The overnight run's reconciliation runs on the full scope, unlike the holder used
            // above.
            Assert.True(Array.IndexOf(steps, "RuleDemandsManager.CreateDemands") < Array.IndexOf(steps, "ReconciliationWorkflowManager.RunWorkflow(FullScope=True)"));
            DataTable operation = SqlDb.Query("SELECT Progress, FinishTime FROM AsyncOperation", null);
            // After both activations exactly one AsyncOperation row exists, and its progress is
            // 100.
            Assert.Equal(1, operation.Rows.Count);
            Assert.Equal(100, Convert.ToInt32(operation.Rows[0]["Progress"]));
            Assert.False(service.IsAnyInstanceRunning());
        }

        [Fact]
        public void DemandWorkersRunTheirSteps()
        {
            new ADDemandsService().Activate();
            new RuleDemandsService().Activate();
            new ServiceBookingDemandsService().Activate();
            new ImportedDemandsService().Activate();

            // Take(4) checks only the AD and rule workers, which record in strict order. The
            // service-booking and imported-demand steps are checked just for presence.
            Assert.Equal(new[]
            {
                "ADDemandsManager.RemoveInvalidDemands", "ADDemandsManager.CreateDemands",
                "RuleDemandsManager.RemoveInvalidDemands", "RuleDemandsManager.CreateDemands",
            }, Steps.Take(4));
            Assert.Contains("ServiceBookingDemandsManager.CreateDemands", Steps);
            Assert.Contains("ImportedDemandsProcessor.Execute", Steps);
        }

        [Fact]
        public void ADDemandsAreSkippedWhileAnotherRunHoldsTheMutex()
        {
            // HoldMutex returns only after the background thread owns the mutex, so Activate runs
            // while it is held. Disposing the handle releases the mutex before the assertion.
            using (HoldMutex(ADDemandsService.GlodalSyncName))
                new ADDemandsService().Activate();

            Assert.Empty(Steps);
        }

        [Fact]
        public void ImportWorkersRunTheirProcessors()
        {
            new ImportedLicensesService().Activate();
            new ImportedFingerprintsService().Activate();

            Assert.Equal(new[] { "ImportedLicensesProcessor.Execute", "ImportedFingerprintsProcessor.Execute" }, Steps);
        }

        [Fact]
        public void AssignmentWorkersRunTheirSteps()
        {
            // The two assignment services each record one step, in call order.
            new LicenseAssignmentService().AssignLicensesToSoftware();
            new FingerprintAssignmentService().AssignFingerprintsToSoftware();

            Assert.Equal(new[] { "LicenseClassification.ProcessUnclassifiedLicenses", "FingerprintAssignmentManager.Execute" }, Steps);
        }

        [Fact]
        public void LicenseAssignmentDoesNotWaitForTheFingerprintMutex()
        {
            // The fingerprint mutex is held around both calls. License assignment still records
            // its step, while fingerprint assignment records nothing.
            using (HoldMutex(talnerex.LicenseManager.BizLogic.Constants.FingerprintAssignmentGlobalSyncName))
            {
                new LicenseAssignmentService().AssignLicensesToSoftware();
                new FingerprintAssignmentService().AssignFingerprintsToSoftware();
            }

            Assert.Equal(new[] { "LicenseClassification.ProcessUnclassifiedLicenses" }, Steps);
        }

        [Fact]
        public void RecoveryRunsItsStepsInOrderAndStatisticsAreRecalculated()
        {
            // Recovery records the first six steps in order. The statistics recalculation service
            // is then looked up by its full name and created with nonPublic set to true, which
            // lets Activator use a non-public constructor, and it adds the last
            // RecalculateLCMObjectStatistics.
            new RecoveryProcessService().Activate();
            ((Valnonex.Contracts.Common.Services.IActivatable)Activator.CreateInstance(
                typeof(RecoveryProcessService).Assembly.GetType("Valnonex.LicenseManager.BizLogic.Services.StatisticsRecalculationService"), true)).Activate();

            Assert.Equal(new[]
            {
                "RecoveryObjectsManager.RemoveInvalidDemands",
                "LicenseDemandManager.StartPostProcessDeletedDemands",
                "LicenseDemandManager.StartPostProcessDeletedTargets",
                "LicenseManager.StartPostProcessDeletedLicenses",
                "SoftwareManager.StartPostProcessDeletedSoftware",
                "RecoveryObjectsManager.RecalculateLCMObjectStatistics",
                "RecoveryObjectsManager.RecalculateLCMObjectStatistics",
            }, Steps);
        }

        [Fact]
        public void OracleInventoryIsRefusedWithoutACertificate()
        {
            // Without a certificate, the Oracle inventory processing records no engine step.
            new OracleInventoryService().ProcessOracleInventory();

            Assert.Empty(Steps);
        }
    }
}
