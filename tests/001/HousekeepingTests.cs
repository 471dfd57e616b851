/*
 * Checks workflow housekeeping: the cleanup jobs for completed and for failed process instances,
 * and the delete behaviours that CascadeDeleteOperation runs for workflows and for instances.
 * Whether an instance still exists is read straight from PLSLWorkflowProcessInstanceType, and what
 * the engine was told is found in WorkflowEngine.Requests by action and process id. Several tests
 * first change the database, with a trigger or inserted rows, to build the case they check.
 */
extern alias sr;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using Valnonex.BizLogic.Client.CascadeDelete;
using Valnonex.ServiceRepository.BizLogic.Components;
using Valnonex.ServiceRepository.Common.Engines.WorkflowFactory;
using Valnonex.Services.Workflow;
using Xunit;
using IXamlComponentService = sr::Valnonex.ServiceRepository.Contracts.ServiceContracts.IXamlComponentService;

namespace Valnonex.Tests.Part001
{
    public class HousekeepingTests : Part001Fixture
    {
        /// <summary>
        /// The tests below show P2 is taken by the completed-instance cleanup and P3 by the
        /// failed-instance cleanup, each with a 30 day limit.
        /// </summary>
        private static readonly Guid P2 = Id("8b00", 0x42), P3 = Id("8b00", 0x43);

        /// <summary>
        /// Any row with the ID counts, whatever its state.
        /// </summary>
        private static bool ProcessExists(Guid processId) => Convert.ToInt32(Value("SELECT COUNT(*) FROM PLSLWorkflowProcessInstanceType WHERE ID = @id", processId)) > 0;

        // completed instances older than the given days are removed, and the engine forgets them
        [Fact]
        public void CleanUp_of_successfully_completed_workflows_removes_old_completed_instances()
        {
            // 30 is the age limit in days; P1, suspended in the fixture, and P3, a failed
            // instance, must both survive.
            new CleanUpSuccessfullyCompletedWorkflows().CleanUp(30);
            Assert.False(ProcessExists(P2));
            Assert.True(ProcessExists(P1));
            Assert.True(ProcessExists(P3));
            // The request names Id("8e01", 2) rather than P2's row id, so the engine is addressed
            // by a separate instance id.
            Assert.Contains(WorkflowEngine.Requests, r => r.Action == "CleanUp" && r.ProcessId == Id("8e01", 2));
            // The @id parameter only fills the helper's signature; the query reads the aggregated
            // total of 4 after the run.
            Assert.Equal(4, Convert.ToInt32(Value("SELECT Total FROM DwpFeatureAdoptionAggregated WHERE Feature = 9998 AND @id IS NOT NULL", P2)));
        }

        // an old completed instance that cannot be deleted is skipped and the cleanup ends
        [Fact]
        public void CleanUp_ends_when_an_old_instance_cannot_be_deleted()
        {
            // The trigger aborts any delete of the row whose ID is P2 written out in the fixture's
            // Id format, so the job meets an old completed instance it cannot remove.
            Stubs.Data.SqlDb.Execute("CREATE TRIGGER KeepP2 BEFORE DELETE ON PLSLWorkflowProcessInstanceType WHEN old.ID = '01000000-0000-4000-8b00-000000000042' BEGIN SELECT RAISE(ABORT, 'locked'); END", null);
            // The job runs on a task with a 30 second limit, so a loop retrying the locked row
            // fails the test instead of hanging it.
            Assert.True(System.Threading.Tasks.Task.Run(() => new CleanUpSuccessfullyCompletedWorkflows().CleanUp(30)).Wait(TimeSpan.FromSeconds(30)));
            Assert.True(ProcessExists(P2));
        }

        [Fact]
        public void CleanUp_of_failed_workflows_removes_old_failed_instances_only()
        {
            new CleanUpFailedWorkflows().CleanUp(30);
            Assert.False(ProcessExists(P3));
            Assert.True(ProcessExists(P2));
            // With 0 days any failed instance of any age qualifies, yet P2 stays, so completed
            // instances are outside this job.
            new CleanUpFailedWorkflows().CleanUp(0);
            Assert.True(ProcessExists(P2));
        }

        // the delete behaviour of workflows deletes them without the service's checks and takes their
        // scheduled activations along
        [Fact]
        public void Deleting_a_workflow_takes_its_scheduled_activations_along()
        {
            Guid activation = Guid.NewGuid();
            var parameters = new MemoryStream();
            // The activation's ActivationParms hold a BinaryFormatter-serialized
            // WorkflowFactoryData with a workflow id and name; deleting W2 is then expected to
            // find this row.
            new BinaryFormatter().Serialize(parameters, new WorkflowFactoryData { WorkflowId = Id("8b02", 0x12), WorkflowName = "Sample.Draft" });
            Stubs.Data.SqlDb.Execute("INSERT INTO PLBEActivationType (ID) VALUES (@o); INSERT INTO PLBEActivationClassTask (ID, [Expression-ObjectID], ActivationParms, Engine) VALUES (@t, @o, @p, '9f909491-1245-e211-dc8e-bc5ff41a70c0')",
                new Dictionary<string, object> { { "@o", activation }, { "@t", Guid.NewGuid() }, { "@p", parameters.ToArray() } });

            // The type id comes first, then the objects; the result lists every object deleted,
            // dependents included.
            var deleted = CascadeDeleteOperation.Execute(new Guid("01000000-0000-4000-8e00-000000000001"), W2);
            Assert.Contains(deleted, d => d.Id == activation);
            Assert.Equal(0, Convert.ToInt32(Value("SELECT COUNT(*) FROM PLBEActivationClassTask WHERE [Expression-ObjectID] = @id", activation)));
            Assert.False(Get<IXamlComponentService>().HasComponent(W2));
        }
    

        // the delete behaviour of instances tells the engine to forget the deleted instances; deleting
        // a running or suspended instance asks first
        [Fact]
        public void Deleting_an_instance_makes_the_engine_forget_it()
        {
            Guid instanceType = new Guid("3f84df74-ed0e-e211-3b89-70f1a151ae71");
            // Deleting P2 through its type's behaviour sends the same CleanUp request as the
            // cleanup job.
            var deleted = CascadeDeleteOperation.Execute(instanceType, P2);
            Assert.Contains(deleted, d => d.Id == P2);
            Assert.False(ProcessExists(P2));
            Assert.Contains(WorkflowEngine.Requests, r => r.Action == "CleanUp" && r.ProcessId == Id("8e01", 2));

            // Single requires exactly one SchemaTypeDeleteBehavior registered for the instance
            // table.
            var behavior = Container.Get<Valnonex.Persistence.Contracts.IEntityBehaviorProvider>().GetRegistered("PLSLWorkflowProcessInstanceType").OfType<SchemaTypeDeleteBehavior>().Single();
            // P1 is suspended, so the behaviour returns the message key for asking first; P3 needs
            // no question and gets null.
            Assert.Equal("InstancesTermination", behavior.GetMessage(new[] { new DeleteObjectInfo { Id = P1, TypeId = instanceType } }));
            Assert.Null(behavior.GetMessage(new[] { new DeleteObjectInfo { Id = P3, TypeId = instanceType } }));
        }

        // an instance without tracking data does not keep the engine from forgetting the others deleted with it
        [Fact]
        public void Deleting_an_untracked_instance_with_others_makes_the_engine_forget_the_others()
        {
            // The untracked instance is a bare row holding only its ID.
            Guid instanceType = new Guid("3f84df74-ed0e-e211-3b89-70f1a151ae71"), untracked = Guid.NewGuid();
            Stubs.Data.SqlDb.Execute("INSERT INTO PLSLWorkflowProcessInstanceType (ID) VALUES (@o)", new Dictionary<string, object> { { "@o", untracked } });
            // Counting the requests first means only requests made by this delete are searched.
            int before = WorkflowEngine.Requests.Count;
            // The untracked instance comes first, so a request for P2 shows that handling it does
            // not stop the rest.
            CascadeDeleteOperation.Execute(instanceType, untracked, P2);
            Assert.False(ProcessExists(P2));
            Assert.Contains(WorkflowEngine.Requests.Skip(before), r => r.Action == "CleanUp" && r.ProcessId == Id("8e01", 2));
        }
    }
}
