/*
 * Exercises the reconciliation workflow service and the workflow event handler that finishes a
 * process-demands run. Activation runs the non-full-scope workflow. Post-processing records its
 * steps, and adds compliance events and alerts only for batch processing. For the completion
 * handler, StartWorkflow prepares a queued package folder and its zip, starts a background
 * notification, and registers a tracking stub that returns the run's input arguments for one fixed
 * instance id. Status reads the notification's row from AsyncOperation to check its final text and
 * progress.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Threading;
using Stubs.Data;
using talnerex.LicenseManager.BizLogic.Common.ServiceContracts;
using Valnonex.Contracts.Common.BackgroundProcessing;
using Valnonex.Hosting.Contracts;
using Valnonex.LicenseManager.BizLogic.Common;
using Valnonex.LicenseManager.BizLogic.Services;
using Valnonex.LicenseManager.BizLogic.WorkflowHandlers;
using Valnonex.ServiceRepository.Contracts;
using Valnonex.ServiceRepository.Contracts.Components.Monitoring;
using Xunit;

namespace Valnonex.Tests.Part005
{
    public class ReconciliationJobTests : Part005Fixture
    {
        /// <summary>
        /// The workflow instance id that the tracking stub answers for; any other id gets no
        /// arguments.
        /// </summary>
        private static readonly Guid Instance = new Guid("05000000-0000-4000-8a00-000000000001");

        [Fact]
        public void ActivateRunsTheWorkflowOnTheNonFullScope()
        {
            new ReconciliationWorkflowService().Activate();

            Assert.Equal(new[] { "ReconciliationWorkflowManager.RunWorkflow(FullScope=False)" }, Steps);
        }

        [Fact]
        public void PostProcessingAfterBatchRaisesComplianceEventsAndAlerts()
        {
            new ReconciliationWorkflowService().RunWorkflowPostProcessing(true);

            // Batch post-processing records these seven steps in this order. The True in
            // ResetDemandsWithInconsistentCount matches the batch flag given to
            // RunWorkflowPostProcessing.
            Assert.Equal(new[]
            {
                "ReconciliationWorkflowDemandHelper.RemoveEntitlementsForConsolidatedDemands",
                "ReconciliationWorkflowDemandHelper.ResetDemandsWithInconsistentCount(True)",
                "ReconciliationWorkflowDemandHelper.ReactivateRelatedSoftwareLicenses",
                "LicenseDemandManager.RaiseMissingConfirmationComplianceRuleEvent",
                "ReconciliationWorkflowManager.SetUnknownProcessingStateForAllProcessed",
                "LicenseDemandManager.EntitleZeroCountDemandsAsync",
                "LicenseManager.SendSoftwareComplianceAlerts",
            }, Steps);
        }

        [Fact]
        public void PostProcessingOutsideBatchLeavesOutComplianceEvents()
        {
            new ReconciliationWorkflowService().RunWorkflowPostProcessing(false);

            // Outside batch processing, the compliance event and alert steps are both absent; the
            // other steps are not checked here.
            Assert.DoesNotContain("LicenseDemandManager.RaiseMissingConfirmationComplianceRuleEvent", Steps);
            Assert.DoesNotContain("LicenseManager.SendSoftwareComplianceAlerts", Steps);
        }

        [Fact]
        public void CompletedWorkflowRunsPostProcessingAndRemovesThePackage()
        {
            Guid process = StartWorkflow(out string folder, out string file);

            // The arguments are looked up by WorklowInstanceId; ProcessId is a fresh id that the
            // tracking stub never sees.
            Handler().OnCompleted(new WorkflowInstanceEndRecord { ProcessId = Guid.NewGuid(), WorklowInstanceId = Instance, Result = ProcessResult.Completed });

            // The folder and the zip are already gone when OnCompleted returns. The notification
            // reaches 100 only later, which is why progress is polled.
            Assert.False(Directory.Exists(folder));
            Assert.False(File.Exists(file));
            Assert.True(SpinWait.SpinUntil(() => Status(process).Item2 == 100, 10000));
            Assert.Equal("LicenseManagement.LRQProcessing.Finished", Status(process).Item1);
            Assert.Contains("LicenseManager.SendSoftwareComplianceAlerts", Steps);
        }

        [Fact]
        public void FailedWorkflowFinishesTheNotificationWithTheErrorAndRemovesThePackage()
        {
            Guid process = StartWorkflow(out string folder, out _);

            // An error result carries Details and records no post-processing step.
            Handler().OnCompleted(new WorkflowInstanceEndRecord { WorklowInstanceId = Instance, Result = ProcessResult.Error, Details = "failed" });

            Assert.False(Directory.Exists(folder));
            // Unlike the completed case, the error status and progress 100 are present at once,
            // without polling.
            Assert.Equal(Tuple.Create("LicenseManagement.LRQProcessing.Error", 100), Status(process));
            Assert.Empty(Steps);
        }

        /// <summary>
        /// A new handler is built on each call, over the notification service resolved from the
        /// container.
        /// </summary>
        private ProcessDemandsWorkflowEventHandler Handler() => new ProcessDemandsWorkflowEventHandler(ContainerFactory.Resolver.Get<IBackgroundProcessNotificationService>());

        /// <summary>A package in the queue folder, the notification of its run and the run's input arguments.</summary>
        private Guid StartWorkflow(out string folder, out string file)
        {
            // The folder name P1 matches the PackageName argument below, and its parent folder
            // matches the QueueName argument Reconciliation.
            folder = Path.Combine(BasePath, "data", "Reconciliation", "P1");
            Directory.CreateDirectory(folder);
            file = folder + ".zip";
            File.WriteAllText(file, "package");
            // The returned id is the AsyncOperation row ID that Status reads later. It reaches the
            // handler through the BackgroundProcessId argument.
            Guid process = ContainerFactory.Resolver.Get<IBackgroundProcessNotificationService>().StartProcessWithUserId("LRQ", "started", Guid.Empty);
            // Registers the stub as the tracking manager, so the handler receives these four
            // arguments for Instance.
            Container.RegisterInstance<IWorkflowProcessTrackingManager>(new Tracking(new[]
            {
                new WorkflowArgument(WorkflowInputParameterNames.QueueName, "Reconciliation"),
                new WorkflowArgument(WorkflowInputParameterNames.PackageName, "P1"),
                new WorkflowArgument(WorkflowInputParameterNames.BackgroundProcessId, process),
                new WorkflowArgument(WorkflowInputParameterNames.IsBatchProcessing, true),
            }));
            return process;
        }

        private static Tuple<string, int> Status(Guid process)
        {
            // Reads the single row for the process id, with @id passed as a key-value parameter.
            DataRow row = SqlDb.Query("SELECT StatusDetails, Progress FROM AsyncOperation WHERE ID = @id", new[] { new System.Collections.Generic.KeyValuePair<string, object>("@id", process) }).Rows[0];
            return Tuple.Create((string)row["StatusDetails"], Convert.ToInt32(row["Progress"]));
        }

        /// <summary>The workflow engine's record of the run's input arguments.</summary>
        private sealed class Tracking : IWorkflowProcessTrackingManager
        {
            private readonly WorkflowArgument[] _arguments;

            public Tracking(WorkflowArgument[] arguments) => _arguments = arguments;

            /// <summary>
            /// Any instance other than Instance yields an empty array rather than null.
            /// </summary>
            public WorkflowArgument[] GetInputArguments(Guid instanceId) => instanceId == Instance ? _arguments : new WorkflowArgument[0];

            /// <summary>
            /// The remaining members throw NotSupportedException, so any call to them ends the test
            /// with an exception.
            /// </summary>
            public void ProcessStart(ProcessStartRecord record) => throw new NotSupportedException();

            public Guid WorkflowProcessEnd(Guid workflowInstanceId, ProcessEndRecord record) => throw new NotSupportedException();

            public WfProcessStateInfo[] GetProcessesStateInfo(Guid[] processIds) => throw new NotSupportedException();

            public Guid GetProcessByInstanceId(Guid instanceId) => throw new NotSupportedException();
        }
    }
}
