using System;
using Valnonex.DWP.Workflows.Contracts.DataContracts;
using Valnonex.DWP.Workflows.Contracts.Persistence;
using Xunit;

namespace Valnonex.Tests.Part004
{
    /// <summary>The flow store under the flow service: records of DWPWorkflowType with the flow behaviour, drafts.</summary>
    public class FlowStoreTests : Part004Fixture
    {
        private static readonly Guid W1 = Id("8f10", 1);

        // a flow is read by its id with its released document
        [Fact]
        public void GetFlow_reads_the_released_document()
        {
            var repository = Get<IFlowRepository>();
            Assert.True(repository.HasFlow(W1));
            Assert.False(repository.HasFlow(Guid.NewGuid()));

            var flow = repository.GetFlow<FlowXamlInfo>(W1, "IntegrationContext", (row, info) => info.IntegrationContext = Convert.ToInt32(row["IntegrationContext"]));
            Assert.Equal(W1, flow.Id);
            Assert.Equal("Onboarding", flow.Name);
            Assert.Equal(3010, flow.Status);
            Assert.Equal(1, flow.IntegrationContext);
            Assert.Contains("OnRecordCreation", flow.Document);
            Assert.Null(repository.GetFlow<FlowInfo>(Guid.NewGuid(), null, null));
        }

        // the draft of a flow is kept beside the released document, found by the flow's id, until removed
        [Fact]
        public void Drafts_are_created_changed_and_removed()
        {
            var drafts = Get<IFlowIntermediateRepository>();
            Assert.Null(drafts.Get(W1));
            var user = Guid.NewGuid();
            drafts.Create(W1, user, "{\"Actions\":[]}");
            var draft = drafts.Get(W1);
            Assert.Equal(W1, draft.Flow);
            Assert.Equal(user, draft.User);

            draft.Document = "{\"Actions\":[{\"Id\":\"a1\"}]}";
            drafts.Update(W1, draft);
            Assert.Contains("a1", drafts.Get(W1).Document);

            drafts.Remove(W1);
            Assert.Null(drafts.Get(W1));
        }

        // a status change runs the flow behaviour: the flow's compliance rules follow the status (active
        // 3010 enables them); an unchanged status ends it at once
        [Fact]
        public void SetStatus_switches_the_flows_compliance_rules()
        {
            var rule = Id("8f30", 1);
            var engine = talnerex.SPS.Engines.EngineProxy.ComplianceRules;
            var repository = Get<IFlowRepository>();
            engine.DisabledRules.Remove(rule);

            repository.SetStatus(W1, 3011);
            Assert.Contains(rule, engine.DisabledRules);
            Assert.Contains("Invalidate:" + rule, engine.RuleChanges);

            repository.SetStatus(W1, 3011);
            repository.SetStatus(W1, 3010);
            Assert.DoesNotContain(rule, engine.DisabledRules);
            Assert.Equal(3010, repository.GetFlow<FlowInfo>(W1, null, null).Status);
        }
    }
}
