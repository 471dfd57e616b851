/*
 * Checks how the workflow services hand work to WorkflowEngine, observed through its static
 * Requests log; each entry there carries an Action, InstanceId, WorkflowName and Data. Tests cover
 * starting and suspending, listing instances, steps and related objects, batch state checks before
 * cancel and resume, and the bookmark lifecycle. They also cover the snapshot and the activation
 * results written to PLSLXamlComponentClassVersion. Several tests compare Requests.Count before
 * and after a call to prove that nothing reached the engine.
 */
extern alias sr;
using System;
using System.Linq;
using Valnonex.ServiceRepository.BizLogic.Components.Hosting;
using Valnonex.ServiceRepository.Contracts;
using Valnonex.ServiceRepository.Contracts.DataContracts;
using Valnonex.Services.Workflow;
using Valnonex.Workflows.Contracts.Bookmark;
using Xunit;
using IXamlComponentService = sr::Valnonex.ServiceRepository.Contracts.ServiceContracts.IXamlComponentService;
using IWorkflowInstanceService = sr::Valnonex.ServiceRepository.Contracts.ServiceContracts.IWorkflowInstanceService;
using IWorkflowBookmarkService = sr::Valnonex.ServiceRepository.Contracts.ServiceContracts.IWorkflowBookmarkService;
using CreateWorkflowBookmarkInfo = Valnonex.ServiceRepository.Contracts.DataContracts.CreateWorkflowBookmarkInfo;
using IWorkflowSnapshot = sr::Valnonex.ServiceRepository.Contracts.ServiceContracts.IWorkflowSnapshot;

namespace Valnonex.Tests.Part001
{
    public class EngineTests : Part001Fixture
    {
        /// <summary>
        /// Takes the most recent request with the given action, so earlier entries in the shared
        /// log do not interfere. LINQ's Last throws if no request with that action exists.
        /// </summary>
        private static WorkflowEngine.EngineRequest LastRequest(string action) => WorkflowEngine.Requests.Last(r => r.Action == action);

        // a start goes to the workflow engine (recorded by its stand-in: no WF4 run)
        [Fact]
        public void StartWorkflow_hands_the_workflow_and_arguments_to_the_engine()
        {
            var service = Get<IXamlComponentService>();
            // For a start, Data is expected to be an object array whose first element is the
            // WorkflowArgument array, so the Amount of 5 is read back through two casts.
            Guid instance = service.StartWorkflow("Sample.Approval", new[] { new WorkflowArgument("Amount", 5) }, new[] { new ObjectReference { ObjectId = B1 } });
            var request = LastRequest("Start");
            Assert.Equal(instance, request.InstanceId);
            Assert.Equal("Sample.Approval", request.WorkflowName);
            Assert.Equal(5, ((WorkflowArgument[])((object[])request.Data)[0]).Single().Value);

            // The suspend reason is expected to travel unchanged as the request's Data.
            service.Suspend(P1Instance, P1, "waiting");
            Assert.Equal("waiting", LastRequest("Suspend").Data);
        }

        // instances of a workflow, their steps and related objects
        [Fact]
        public void Instances_steps_and_related_objects()
        {
            var service = Get<IWorkflowInstanceService>();
            // The instances are sorted by id before comparing, because the test fixes no order for
            // GetInstances; three ids are expected for W1.
            Assert.Equal(new[] { P1, Id("8b00", 0x42), Id("8b00", 0x43) }, service.GetInstances(new[] { W1 }).OrderBy(id => id));
            var steps = service.GetSteps(P1);
            Assert.Contains(steps, s => s.Title == "Approve" && s.Active);
            var related = Assert.Single(service.GetRelationObjects(P1));
            Assert.Equal(B1, related.ID);
        }

        // the state check runs on the whole batch before any action reaches the engine: an instance already
        // terminated (P3) can't be cancelled, a suspended one (P1) can
        [Fact]
        public void Instance_actions_check_the_state_of_every_instance_first()
        {
            var service = Get<IWorkflowInstanceService>();
            // The count taken here proves that the failing Cancel sent nothing. The whole batch is
            // rejected with PandoraException even though P1 alone can be cancelled, as the next
            // Cancel shows.
            int before = WorkflowEngine.Requests.Count;
            Assert.Throws<Valnonex.Common.PandoraException>(() => service.Cancel(new[] { P1, Id("8b00", 0x43) }));
            Assert.Equal(before, WorkflowEngine.Requests.Count);
            service.Cancel(new[] { P1 });
            Assert.Equal(P1Instance, LastRequest("Cancel").InstanceId);
            service.Resume(new[] { P1 });
            Assert.Equal(P1Instance, LastRequest("Resume").InstanceId);
        }

        // a bookmark is created for a process, listed for its instance, closed once
        [Fact]
        public void Bookmarks_create_list_close()
        {
            var service = Get<IWorkflowBookmarkService>();
            // The bookmark is created for the process id Id("8b41", 1) but listed under
            // P1Instance, so GetBookmarks is expected to find it through that instance.
            Guid bookmark = service.CreateBookmark(new CreateWorkflowBookmarkInfo { WorkflowProcessInstanceId = Id("8b41", 1), Key = "approve", Summary = "Approve it" });
            var listed = Assert.Single(service.GetBookmarks(P1Instance));
            Assert.Equal(bookmark, listed.Id);
            Assert.Equal(WorkflowBookmarkState.Open, listed.State);

            // Closing is expected to resume the workflow; the Resume request's Data is the
            // bookmark id as a string followed by the close value "yes".
            service.CloseBookmark(bookmark, "yes");
            Assert.Equal(WorkflowBookmarkState.Closed, service.GetBookmarks(P1Instance).Single().State);
            var resume = LastRequest("Resume");
            Assert.Equal("Sample.Approval", resume.WorkflowName);
            Assert.Equal(new[] { bookmark.ToString(), "yes" }, (string[])resume.Data);

            // Cancelling a bookmark that is already closed is expected to send no request to the
            // engine.
            int before = WorkflowEngine.Requests.Count;
            service.CancelBookmark(bookmark);
            Assert.Equal(before, WorkflowEngine.Requests.Count);
        }

        [Fact]
        public void Bookmark_for_an_object_that_does_not_exist_is_refused()
        {
            var service = Get<IWorkflowBookmarkService>();
            // A fresh GUID as ExternalObjectId names no stored object, so creation is expected to
            // fail; any exception type passes.
            Assert.ThrowsAny<Exception>(() => service.CreateBookmark(new CreateWorkflowBookmarkInfo { WorkflowProcessInstanceId = Id("8b41", 1), Key = "k", ExternalObjectId = Guid.NewGuid() }));
        }

        [Fact]
        public void CloseObjectRelatedBookmarks_resumes_the_bookmarks_waiting_on_an_object()
        {
            var service = Get<IWorkflowBookmarkService>();
            // Here ExternalObjectId is B1, and closing by that object id is expected to close this
            // bookmark. Single with the id filter allows other bookmarks to exist for the same
            // instance.
            Guid bookmark = service.CreateBookmark(new CreateWorkflowBookmarkInfo { WorkflowProcessInstanceId = Id("8b41", 1), Key = "k", ExternalObjectId = B1 });
            service.CloseObjectRelatedBookmarks(B1, "done");
            Assert.Equal(WorkflowBookmarkState.Closed, service.GetBookmarks(P1Instance).Single(b => b.Id == bookmark).State);
        }

        // the snapshot names the workflow and version of an instance; the activation manager
        // records the engine's activation result on the version
        [Fact]
        public void Snapshot_and_activation_reports()
        {
            // GetSnapshot takes the instance id as a string. An unknown id is expected to give a
            // snapshot with an empty VersionId rather than throw.
            var snapshot = Get<IWorkflowSnapshot>().GetSnapshot(P1Instance.ToString());
            Assert.Equal(W1, snapshot.ComponentId);
            Assert.Equal(W1V10, snapshot.VersionId);
            Assert.Equal(Guid.Empty, Get<IWorkflowSnapshot>().GetSnapshot(Guid.NewGuid().ToString()).VersionId);

            // The activation manager is constructed directly, not resolved through Get, and its
            // results are read back from the version row with SQL.
            var activation = new WorkflowActivationManager();
            // After a failure, the version row is expected to hold the message and status 2. A
            // later success sets status 1 and clears LastError to DBNull.
            activation.ReportProcessFailure(W1V10, "boom");
            Assert.Equal("boom", Value("SELECT LastError FROM PLSLXamlComponentClassVersion WHERE ID = @id", W1V10));
            Assert.Equal(2, Convert.ToInt32(Value("SELECT LastActivationStatus FROM PLSLXamlComponentClassVersion WHERE ID = @id", W1V10)));
            activation.ReportProcessSuccess(W1V10);
            Assert.Equal(1, Convert.ToInt32(Value("SELECT LastActivationStatus FROM PLSLXamlComponentClassVersion WHERE ID = @id", W1V10)));
            Assert.Equal(DBNull.Value, Value("SELECT LastError FROM PLSLXamlComponentClassVersion WHERE ID = @id", W1V10));
        }
    }
}
