/*
 * Tests process monitoring and workflow management. It covers the tracking service's view of a
 * process, the instance event handler's queueing of continuations, and the authorization and
 * argument handling of IWorkflowManager starts. It also covers the reanimation of stopped
 * processes. SetProcess changes rows of PLSLProcessInstanceClassBase directly to set up each case,
 * and results are read from WorkflowEngine.Requests and QueueTaskFactory.QueuedTasks. Calls that
 * reach XAML loading are only expected to stop there, which AssertStoppedAtWf4 checks.
 */
extern alias sr;
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;
using Valnonex.Contracts.Common;
using Valnonex.Queue.Contracts;
using Valnonex.ServiceRepository.BizLogic.Components;
using Valnonex.ServiceRepository.Contracts;
using Valnonex.ServiceRepository.Contracts.Components;
using Valnonex.ServiceRepository.Contracts.Components.Monitoring;
using Valnonex.Services.Workflow;
using Valnonex.Workflows.Contracts.Process;
using Xunit;
using IXamlComponentService = sr::Valnonex.ServiceRepository.Contracts.ServiceContracts.IXamlComponentService;
using IProcessTrackingService = sr::Valnonex.ServiceRepository.Contracts.ServiceContracts.IProcessTrackingService;
using IWorkflowInstanceService = sr::Valnonex.ServiceRepository.Contracts.ServiceContracts.IWorkflowInstanceService;

namespace Valnonex.Tests.Part001
{
    public class MonitoringTests : Part001Fixture
    {
        /// <summary>
        /// Updates one column of a process row found by its object id. The column name is placed in
        /// the SQL text inside brackets, while the value and the id are passed as parameters.
        /// </summary>
        private static void SetProcess(Guid processId, string column, object value)
            => Stubs.Data.SqlDb.Execute("UPDATE PLSLProcessInstanceClassBase SET [" + column + "] = @v WHERE [Expression-ObjectID] = @id", new Dictionary<string, object> { { "@v", value }, { "@id", processId } });

        /// <summary>
        /// Calls Get anew on each use rather than keeping the manager.
        /// </summary>
        private IWorkflowManager Manager() => Get<IWorkflowManager>();

        // the tracked state and steps of a process
        [Fact]
        public void ProcessTracking_reports_state_steps_and_hierarchy()
        {
            var tracking = Get<IProcessTrackingService>();
            var info = tracking.GetProcessInfo(P1);
            Assert.Equal(W1, info.WorkflowId);
            Assert.Equal(W1V10, info.WorkflowVersionId);
            Assert.Equal(ProcessTrackingState.Suspended, info.State);
            Assert.Equal("Approve", Assert.Single(info.ProgressSteps).Name);
            Assert.Equal(WorkflowProcessTrackingState.Suspended, tracking.GetProcessHierarchy(P1).State);
            Assert.Equal(P1Instance, Assert.Single(tracking.GetProcessesStateInfo(new[] { P1 })).InstanceId);
        }

        // the engine's end of an instance queues the continuation its meta information names, unless it failed
        [Fact]
        public void OnCompleted_queues_the_continuation_named_in_the_meta_information()
        {
            // The meta information is a JSON array of continuation entries. ContinuationParams is
            // itself a JSON string, so its quotes are escaped twice, and its order value "42" is
            // expected back as the queued task's order parameter.
            SetProcess(P1, "MetaInfo", "[{\"ContinueOnError\":false,\"ContinuationType\":\"NextStep\",\"ContinuationParams\":\"{\\\"order\\\":\\\"42\\\"}\",\"ContinuationTask\":\"T1\"}]");
            var handler = Get<IWorkflowInstanceEventHandler>();
            // With ContinueOnError false in the entry, an end whose Result is Error is expected to
            // queue nothing; comparing the counts checks that.
            int before = QueueTaskFactory.QueuedTasks.Count;
            handler.OnCompleted(new WorkflowInstanceEndRecord { ProcessId = P1, WorklowInstanceId = P1Instance, Result = ProcessResult.Error });
            Assert.Equal(before, QueueTaskFactory.QueuedTasks.Count);

            // The Completed end is expected to carry ContinuationType into TaskType and
            // ContinuationTask into Task, and the parsed parameters into Parameters.
            handler.OnCompleted(new WorkflowInstanceEndRecord { ProcessId = P1, WorklowInstanceId = P1Instance, Result = ProcessResult.Completed });
            var task = QueueTaskFactory.QueuedTasks.Last();
            Assert.Equal("NextStep", task.TaskType);
            Assert.Equal("T1", task.Task);
            Assert.Equal(P1, task.ProcessId);
            Assert.Equal("42", task.Parameters["order"]);
        }

        // a start is granted by the audience of the start-workflow system action (or of the calling action)
        [Fact]
        public void StartWorkflow_needs_the_audience_of_the_start_action()
        {
            // Under the principal the tests run with, the start is expected to get past the
            // audience check and stop at WF4; the block below swaps in a principal named Roe built
            // from fresh GUIDs.
            AssertStoppedAtWf4(Record.Exception(() => Manager().StartWorkflow(W1, new JObject { ["Amount"] = 5 })));

            // The current principal is saved and restored in finally, so later tests keep their
            // identity even when an assertion fails.
            var signedIn = System.Threading.Thread.CurrentPrincipal;
            System.Threading.Thread.CurrentPrincipal = new talnerex.SPS.Security.SpsPrincipal(new talnerex.SPS.Security.SpsIdentity("Roe", Guid.NewGuid(), Guid.NewGuid(), Guid.Empty, Guid.Empty), null);
            try
            {
                // The mx-Action header value wraps an action id between "a-" and "-x". The refusal
                // message is expected to name the user and the action "Approve order", which shows
                // the action was taken from the header.
                var denied = Assert.Throws<UnauthorizedAccessException>(() => Manager().StartWorkflow(W1, null,
                    new[] { new KeyValuePair<string, IEnumerable<string>>("mx-Action", new[] { "a-" + Id("8b00", 0x51) + "-x" }) }));
                Assert.Contains("\"Roe\". Action - [Approve order]", denied.Message);
            }
            finally
            {
                System.Threading.Thread.CurrentPrincipal = signedIn;
            }
        }

        // the descriptor of a workflow is built from the arguments in its XAML, read through WF4
        [Fact]
        public void GetWorkflowDescriptor_reads_the_workflow_arguments_through_WF4()
        {
            // An existing workflow reaches XAML loading, while a fresh GUID is expected to fail
            // with some exception.
            AssertStoppedAtWf4(Record.Exception(() => Manager().GetWorkflowDescriptor(W1)));
            Assert.ThrowsAny<Exception>(() => Manager().GetWorkflowDescriptor(Guid.NewGuid()));
        }

        // a process aborted by the application is resumed at its bookmark; a persisted one restarted
        [Fact]
        public void WorkflowProcessReanimate_resumes_or_restarts_aborted_processes()
        {
            // State Stopped with reason AbortedByApp and a bookmark name is expected to give a
            // Resume of the instance. Changing only the reason to Persisted turns it into a
            // Restart.
            SetProcess(P1, "State", (int)ProcessTrackingState.Stopped);
            SetProcess(P1, "StateReason", (int)WorkflowProcessTrackingStateReason.AbortedByApp);
            SetProcess(P1, "BookmarkName", "approve");
            Manager().WorkflowProcessReanimate(new[] { P1 }, false);
            var resume = WorkflowEngine.Requests.Last();
            Assert.Equal("Resume", resume.Action);
            Assert.Equal(P1Instance, resume.InstanceId);
            Assert.Equal("Sample.Approval", resume.WorkflowName);

            SetProcess(P1, "StateReason", (int)WorkflowProcessTrackingStateReason.Persisted);
            Manager().WorkflowProcessReanimate(new[] { P1 }, false);
            Assert.Equal("Restart", WorkflowEngine.Requests.Last().Action);
        }

        // a sub-workflow is started on the engine with its JSON arguments
        [Fact]
        public void StartSubWorkflow_hands_the_arguments_to_the_engine()
        {
            // Arguments arrive as a JSON string. The number 7 is expected back boxed as the long
            // 7L, so an assertion against the int 7 would not match.
            Guid instance = Manager().StartSubWorkflow(new sr::Valnonex.ServiceRepository.Contracts.DataContracts.StartSubWorkflowData
            {
                WorkflowName = "Sample.Approval", WorkflowId = W1, VersionId = W1V10, Arguments = "{\"Amount\": 7}"
            });
            var request = WorkflowEngine.Requests.Last();
            Assert.Equal(instance, request.InstanceId);
            var argument = ((Valnonex.Workflows.Contracts.IWorkflowArgument[])((object[])request.Data)[0]).Single();
            Assert.Equal("Amount", argument.Name);
            Assert.Equal(7L, argument.Value);
        }
    

        // an action starts its workflow in the background, with the action as the object context
        [Fact]
        public void StartWorkflowAction_starts_the_actions_workflow_in_the_background()
        {
            Guid action = Id("8b00", 0x51);
            // Only Start requests are counted. The workflow starts in the background, so the test
            // polls with SpinUntil for up to 10000 ms for a new one instead of checking right
            // after the call.
            int before = WorkflowEngine.Requests.Count(r => r.Action == "Start");
            // The returned OperationId is expected to be registered with the background process
            // manager.
            Assert.NotNull(Get<IBackgroundProcessManager>().GetProcess(Manager().StartWorkflowAction(action, null).OperationId));
            Assert.True(System.Threading.SpinWait.SpinUntil(() => WorkflowEngine.Requests.Count(r => r.Action == "Start") > before, 10000));
            var start = WorkflowEngine.Requests.Last(r => r.Action == "Start");
            Assert.Equal("Sample.Approval", start.WorkflowName);
            // The ObjectContexts argument is expected to hold exactly one context, for the action
            // itself, with a CI equal to a fixed GUID.
            var context = (Valnonex.Workflows.Contracts.ObjectActionContext[])((WorkflowArgument[])((object[])start.Data)[0]).Single(a => a.Name == "ObjectContexts").Value;
            Assert.Equal(action, Assert.Single(context).ID);
            Assert.Equal(new Guid("01000000-0000-4000-8e00-000000000006"), context[0].CI);
            // An unknown action id is expected to throw exactly Exception, since Assert.Throws
            // does not accept subclasses, while Guid.Empty throws ArgumentNullException.
            Assert.Throws<Exception>(() => Manager().StartWorkflowAction(Guid.NewGuid(), null));
            Assert.Throws<ArgumentNullException>(() => Manager().StartWorkflowAction(Guid.Empty, null));
        }
    }
}
