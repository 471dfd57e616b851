using System;
using System.Collections.Generic;
using System.Linq;
using Valnonex.BizLogic.Client;
using Valnonex.BizLogic.Client.CascadeDelete;
using Valnonex.Common;
using Valnonex.DWP.Workflows.BizLogic.Delete;
using Valnonex.DWP.Workflows.Contracts.Persistence;
using Valnonex.Persistence.Contracts;
using Valnonex.DWP.Workflows.Persistence.Entities;
using Xunit;

namespace Valnonex.Tests.Part004
{
    public class DeleteTests : Part004Fixture
    {
        private static List<DeleteObjectInfo> Objects(params System.Guid[] ids) => ids.Select(id => new DeleteObjectInfo { Id = id }).ToList();

        // job 14: a workflow step used by the latest released version of a workflow cannot be deleted
        [Fact]
        public void A_step_used_by_a_released_workflow_is_not_deleted()
        {
            var behavior = (DeleteFlowActionBehavior)Container.Activate(typeof(DeleteFlowActionBehavior));
            var related = behavior.GetRelatedObjects(Objects(T1));
            Assert.Equal(Id("8f10", 1), related.Single().Id);
            Assert.Equal(FlowFragment.TypeId, related.Single().TypeId);
            Assert.Equal(MessageType.Warning, behavior.GetMessageType(Objects(T1)));
            var ex = Assert.Throws<PandoraException>(() => behavior.BeforeDelete(new DeleteObjectsOperationExecutionContext(Objects(T1))));
            Assert.Contains("cannot be deleted", ex.Message);

            Assert.Empty(behavior.GetRelatedObjects(Objects(S1)));
            Assert.Equal(MessageType.Information, behavior.GetMessageType(Objects(S1)));
        }

        // job 14: a workflow's suspended or running process instances (of the XAML versions released from it) go with it
        [Fact]
        public void A_workflows_unfinished_processes_are_related()
        {
            Stubs.Data.SqlDb.RunScript(System.IO.File.ReadAllText(System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "001", "seed.sql")));
            var behavior = Get<IEntityBehaviorProvider>().GetRegistered("DWPWorkflowType").OfType<DeleteFlowBehavior>().Single();

            // P1 (suspended) of Sample.Approval 1.0, not P2 (completed) or P3 (terminated)
            var related = behavior.GetRelatedObjects(Objects(Id("8f10", 1))).Single();
            Assert.Equal(new Guid("01000000-0000-4000-8b00-000000000041"), related.Id);
            Assert.Equal(new Guid("3f84df74-ed0e-e211-3b89-70f1a151ae71"), related.TypeId);
            Assert.Empty(behavior.GetRelatedObjects(Objects(Id("8f10", 2))));
        }

        // job 14: a workflow is deleted with its drafts and the compliance rules that start it; a system workflow is not
        // deleted outside development mode (the licensing refuses the development certificate)
        [Fact]
        public void A_workflow_goes_with_its_drafts_and_rules_but_not_a_system_one()
        {
            Guid w1Row = Id("8f11", 1);
            var behavior = Get<IEntityBehaviorProvider>().GetRegistered("DWPWorkflowType").OfType<DeleteFlowBehavior>().Single();
            Get<IFlowIntermediateRepository>().Create(w1Row, U1, "{}");

            Stubs.Data.SqlDb.Query($"UPDATE DWPWorkflowClassBase SET IsSystem = 1 WHERE ID = '{w1Row}'", null);
            var ex = Assert.Throws<PandoraException>(() => behavior.BeforeDelete(new DeleteObjectsOperationExecutionContext(Objects(w1Row))));
            Assert.Contains("System workflows", ex.Message);
            Assert.NotNull(Get<IFlowIntermediateRepository>().Get(w1Row));

            Stubs.Data.SqlDb.Query($"UPDATE DWPWorkflowClassBase SET IsSystem = 0 WHERE ID = '{w1Row}'", null);
            behavior.BeforeDelete(new DeleteObjectsOperationExecutionContext(Objects(w1Row)));
            Assert.Null(Get<IFlowIntermediateRepository>().Get(w1Row));
            Assert.Equal(0, System.Convert.ToInt32(Stubs.Data.SqlDb.Query("SELECT COUNT(*) FROM SPSComplianceRuleClassBase", null).Rows[0][0]));
        }
    }
}
