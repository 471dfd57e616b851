using System;
using System.Data;
using System.Linq;
using Valnonex.Common;
using Valnonex.DWP.Workflows.BizLogic;
using Valnonex.DWP.Workflows.Contracts.DataContracts;
using Valnonex.DWP.Workflows.Contracts.Document;
using Valnonex.DWP.Workflows.Contracts.NewDocument;
using Valnonex.DWP.Workflows.Contracts.Persistence;
using Valnonex.DWP.Workflows.Contracts.Services;
using Valnonex.Hosting;
using Valnonex.Pandora.Contracts.Internationalization;
using Xunit;

namespace Valnonex.Tests.Part004
{
    /// <summary>The flow service on flow W1 "Onboarding" (released, trigger OnRecordCreation, active, no draft, rule R1).</summary>
    public class FlowServiceTests : Part004Fixture
    {
        private static readonly Guid W1 = Id("8f10", 1), R1 = Id("8f30", 1);

        private IFlowService Service => Get<IFlowService>();

        private static DataRow Flow(Guid objectId) => Stubs.Data.SqlDb.Query($"SELECT * FROM DWPWorkflowClassBase WHERE [Expression-ObjectID] = '{objectId}'", null).Rows[0];

        private static int Count(string table) => Convert.ToInt32(Stubs.Data.SqlDb.Query($"SELECT COUNT(*) FROM {table}", null).Rows[0][0]);

        // a new flow and a copy are added through the flow behaviour, which is licence-gated: the licensing
        // stand-in refuses, nothing is stored
        [Fact]
        public void Create_and_Clone_are_refused_without_a_licence()
        {
            var ex = Assert.Throws<PandoraException>(() => Service.Create(new FlowInfoBase { Name = "Offboarding" }));
            Assert.Contains("not licensed", ex.Message);
            Assert.Throws<PandoraException>(() => Service.Clone(new[] { W1 }));
            Assert.Equal(1, Count("DWPWorkflowClassBase"));
            Assert.Equal(0, Count("DWPWorkflowClassIntermediateVersion"));
        }

        // an edit stores the header and the draft, which is read over the released document; the integration
        // context then follows the trigger through the action catalogue (WF4's Assign step: it stops there); an unknown flow is refused
        [Fact]
        public void Update_stores_the_header_and_the_draft()
        {
            const string document = "{\"Trigger\":{\"Id\":\"t\",\"Name\":\"OnRecordUpdate\"},\"Actions\":[]}";
            Assert.Throws<System.IO.FileNotFoundException>(() => Service.Update(W1, new FlowModel { Name = "Onboarding 2", Description = "d", Document = document }));
            Assert.Equal("Onboarding 2", Flow(W1)["Name"]);
            var flow = Service.Get(W1);
            Assert.True(flow.HasIntermediateVersion);
            Assert.Equal(document, flow.Document);
            Assert.Throws<PandoraException>(() => Service.Update(Guid.NewGuid(), new FlowModel { Document = document }));
        }

        // an edit twice: one draft, which Get returns
        [Fact]
        public void Two_updates_keep_one_draft()
        {
            const string latest = "{\"Actions\":[{\"Id\":\"a1\",\"Name\":\"create_ticket\"}]}";
            Assert.Throws<System.IO.FileNotFoundException>(() => Service.Update(W1, new FlowModel { Name = "Onboarding", Document = "{\"Actions\":[]}" }));
            Assert.Throws<System.IO.FileNotFoundException>(() => Service.Update(W1, new FlowModel { Name = "Onboarding", Document = latest }));
            Assert.Equal(1, Count("DWPWorkflowClassIntermediateVersion"));
            Assert.Equal(latest, Service.Get(W1).Document);
        }

        // the status is saved through the flow behaviour, then the trigger document is built (WF4: it stops
        // there); an unknown flow is refused and nothing is stored for it
        [Fact]
        public void SetStatus_saves_the_status_and_refuses_an_unknown_flow()
        {
            Assert.ThrowsAny<Exception>(() => Service.SetStatus(new[] { W1 }, 3011));
            Assert.Equal(3011, Convert.ToInt32(Flow(W1)["Status"]));
            Assert.Throws<PandoraException>(() => Service.SetStatus(new[] { Guid.NewGuid() }, 3010));
            Assert.Equal(1, Count("DWPWorkflowClassBase"));
        }

        // the latest document is validated by the providers: a document without trigger and actions is valid; a
        // trigger is checked against the action catalogue (WF4: it stops there)
        [Fact]
        public void Validate_checks_the_latest_document()
        {
            Assert.Throws<System.IO.FileNotFoundException>(() => Service.Validate(W1));
            Get<IFlowIntermediateRepository>().Create(W1, U1, "{\"Actions\":[]}");
            Assert.True(Service.Validate(W1).IsValid);
        }

        // an action's title is its custom title, else its catalogue entry's caption template (WF4: it stops there)
        [Fact]
        public void GetActionTitle_prefers_the_custom_title()
        {
            var titles = Get<IDocumentActionService>();
            Assert.Equal("Ask HR", titles.GetActionTitle(new FlowActivityItem { Name = "create_ticket", CustomTitle = "Ask HR" }, new FlowDocumentModel()));
            Assert.Throws<System.IO.FileNotFoundException>(() => titles.GetActionTitle(new FlowActivityItem { Name = "create_ticket" }, new FlowDocumentModel()));
        }
    }
}
