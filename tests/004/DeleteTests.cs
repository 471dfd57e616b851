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
