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
using Valnonex.Pandora.Contracts.DeleteEntity;
using Xunit;

namespace Valnonex.Tests.Part004
{
    public class DeleteTests : Part004Fixture
    {
        private static List<DeleteObjectInfo> Objects(params System.Guid[] ids) => ids.Select(id => new DeleteObjectInfo { Id = id }).ToList();

        private static int Count(string sql) => System.Convert.ToInt32(Stubs.Data.SqlDb.Query(sql, null).Rows[0][0]);

        /// <summary>The workflow repository's seed (tests/001) with the column of the relation from its components to the flows.</summary>
        private static void Load001Seed()
        {
            Stubs.Data.SqlDb.RunScript(System.IO.File.ReadAllText(System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "001", "seed.sql")));
            Stubs.Data.SqlDb.RunScript("ALTER TABLE PLSLComponentClassBase ADD COLUMN ModernWorkflow UNIQUEIDENTIFIER");
        }

        private static DeleteEntityObjectsRequest Request(Guid id, string typeName) =>
            new DeleteEntityObjectsRequest { ObjectReferences = new Dictionary<Guid, string> { [id] = typeName } };

        // a workflow step used by the latest released version of a workflow cannot be deleted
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

        // a workflow's suspended or running process instances (of the XAML versions released from it) go with it
        [Fact]
        public void A_workflows_unfinished_processes_are_related()
        {
            Stubs.Data.SqlDb.RunScript(System.IO.File.ReadAllText(System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "001", "seed.sql")));
            var behavior = Get<IEntityBehaviorProvider>().GetRegistered("DWPWorkflowType").OfType<DeleteFlowBehavior>().Single();

            // P1 (suspended) of Sample.Approval 1.0, not P2 (completed) or P3 (terminated)
            var related = behavior.GetRelatedObjects(Objects(Id("8f10", 1))).Single(r => r.TypeId == new Guid("3f84df74-ed0e-e211-3b89-70f1a151ae71"));
            Assert.Equal(new Guid("01000000-0000-4000-8b00-000000000041"), related.Id);
            Assert.Empty(behavior.GetRelatedObjects(Objects(Id("8f10", 2))));
        }

        // a workflow is deleted with its drafts and the compliance rules that start it; a system workflow is not
        // deleted outside development mode (the licensing refuses the development certificate)
        [Fact]
        public void A_workflow_goes_with_its_drafts_and_rules_but_not_a_system_one()
        {
            Guid w1 = Id("8f10", 1);
            var behavior = Get<IEntityBehaviorProvider>().GetRegistered("DWPWorkflowType").OfType<DeleteFlowBehavior>().Single();
            Get<IFlowIntermediateRepository>().Create(w1, U1, "{}");

            Stubs.Data.SqlDb.Query($"UPDATE DWPWorkflowClassBase SET IsSystem = 1 WHERE ID = '{w1}'", null);
            var ex = Assert.Throws<PandoraException>(() => behavior.BeforeDelete(new DeleteObjectsOperationExecutionContext(Objects(w1))));
            Assert.Contains("System workflows", ex.Message);
            Assert.NotNull(Get<IFlowIntermediateRepository>().Get(w1));

            Stubs.Data.SqlDb.Query($"UPDATE DWPWorkflowClassBase SET IsSystem = 0 WHERE ID = '{w1}'", null);
            behavior.BeforeDelete(new DeleteObjectsOperationExecutionContext(Objects(w1)));
            Assert.Null(Get<IFlowIntermediateRepository>().Get(w1));
            Assert.Equal(0, System.Convert.ToInt32(Stubs.Data.SqlDb.Query("SELECT COUNT(*) FROM SPSComplianceRuleClassBase", null).Rows[0][0]));
        }

        // the platform's delete (by object id and type name): flow W1, released as the XAML workflow
        // Sample.Approval (tests/001), goes with its draft, rule R1, that XAML workflow and the engine activation that starts
        // it; as a system flow it is refused and nothing goes
        [Fact]
        public void The_platforms_delete_takes_a_flow_with_its_draft_rule_xaml_workflow_and_activation()
        {
            Load001Seed();
            Guid w1 = Id("8f10", 1), xaml = new Guid("01000000-0000-4000-8b00-000000000011"), activation = Id("8f40", 0xa2);
            Stubs.Data.SqlDb.Query("UPDATE DWPWorkflowClassBase SET XamlWorkflow = '01000000-0000-4000-8b04-000000000011', IsSystem = 1", null);
            Get<IFlowIntermediateRepository>().Create(w1, U1, "{}");
            var manager = Get<IObjectDeletionManager>();

            var related = manager.EvaluateDeleteObjects(new EvaluateDeleteObjectsRequest { ObjectReferences = Request(w1, "DWPWorkflowType").ObjectReferences })
                .RelatedObjects.SelectMany(g => g.ObjectIds).ToList();
            Assert.Contains(xaml, related);
            Assert.Contains(activation, related);
            var ex = Assert.Throws<PandoraException>(() => manager.RunDeleteOperationAsync(Request(w1, "DWPWorkflowType")));
            Assert.Contains("System workflows", ex.Message);
            Assert.Equal(1, Count("SELECT COUNT(*) FROM DWPWorkflowClassIntermediateVersion"));

            Stubs.Data.SqlDb.Query("UPDATE DWPWorkflowClassBase SET IsSystem = 0", null);
            manager.RunDeleteOperationAsync(Request(w1, "DWPWorkflowType"));
            Assert.Equal(0, Count("SELECT COUNT(*) FROM DWPWorkflowClassBase"));
            Assert.Equal(0, Count("SELECT COUNT(*) FROM DWPWorkflowClassIntermediateVersion"));
            Assert.Equal(0, Count("SELECT COUNT(*) FROM SPSComplianceRuleClassBase"));
            Assert.Equal(0, Count($"SELECT COUNT(*) FROM PLSLComponentClassBase WHERE [Expression-ObjectID] = '{xaml}'"));
            Assert.Equal(0, Count($"SELECT COUNT(*) FROM PLBEActivationType WHERE ID = '{activation}'"));
        }

        // the platform's delete: trigger T1, used by W1's released document, is refused; step S1 is deleted
        [Fact]
        public void The_platforms_delete_refuses_a_step_in_use_and_deletes_an_unused_one()
        {
            Load001Seed();
            var manager = Get<IObjectDeletionManager>();

            var ex = Assert.Throws<PandoraException>(() => manager.RunDeleteOperationAsync(Request(T1, "DWPWorkflowActionType")));
            Assert.Contains("cannot be deleted", ex.Message);
            manager.RunDeleteOperationAsync(Request(S1, "DWPWorkflowActionType"));
            Assert.Equal(T1, Stubs.Data.SqlDb.Query("SELECT ID FROM DWPWorkflowActionType", null).Rows.Cast<System.Data.DataRow>().Single()[0]);
            Assert.Equal(0, Count($"SELECT COUNT(*) FROM DWPWorkflowActionClassProperty WHERE [Expression-ObjectID] = '{S1}'"));
            Assert.Equal(1, Count("SELECT COUNT(*) FROM DWPWorkflowClassBase"));
        }
    }
}
