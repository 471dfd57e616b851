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
    /// <summary>Jobs 1 to 8 on flow W1 "Onboarding" (released, trigger OnRecordCreation, active, no draft, rule R1).</summary>
    public class FlowServiceTests : Part004Fixture
    {
        private static readonly Guid W1 = Id("8f10", 1), W1Row = Id("8f11", 1), R1 = Id("8f30", 1);

        private IFlowService Service => Get<IFlowService>();

        private static DataRow Flow(Guid objectId) => Stubs.Data.SqlDb.Query($"SELECT * FROM DWPWorkflowClassBase WHERE [Expression-ObjectID] = '{objectId}'", null).Rows[0];

        private static int Count(string table) => Convert.ToInt32(Stubs.Data.SqlDb.Query($"SELECT COUNT(*) FROM {table}", null).Rows[0][0]);

        // job 12: an action's title is its custom title, else its catalogue entry's caption template (WF4: it stops there)
        [Fact]
        public void GetActionTitle_prefers_the_custom_title()
        {
            var titles = Get<IDocumentActionService>();
            Assert.Equal("Ask HR", titles.GetActionTitle(new FlowActivityItem { Name = "create_ticket", CustomTitle = "Ask HR" }, new FlowDocumentModel()));
            Assert.Throws<System.IO.FileNotFoundException>(() => titles.GetActionTitle(new FlowActivityItem { Name = "create_ticket" }, new FlowDocumentModel()));
        }
    }
}
