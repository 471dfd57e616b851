using System;
using System.IO;
using System.Linq;
using Valnonex.Common;
using Valnonex.DWP.Workflows.BizLogic;
using Valnonex.DWP.Workflows.Contracts.DataContracts.Actions;
using Valnonex.DWP.Workflows.Contracts.Persistence;
using Valnonex.DWP.Workflows.Contracts.Services;
using Xunit;

namespace Valnonex.Tests.Part004
{
    public class ActionCatalogueTests : Part004Fixture
    {
        private IFlowActionService Service => Get<IFlowActionService>();

        // the catalogue joins the stored steps with the built-in Assign step, whose type is WF4's: on Mono it stops there
        [Fact]
        public void GetActions_stops_at_WF4()
        {
            var ex = Assert.Throws<FileNotFoundException>(() => Service.GetActions());
            Assert.Contains("System.Activities", ex.Message);
            Assert.Throws<FileNotFoundException>(() => Service.GetActionProperty("create_ticket", "Subject"));
        }

        // the stored steps and triggers with their properties in order, and their translations
        [Fact]
        public void The_repository_reads_actions_properties_and_translations()
        {
            var repository = Get<IFlowActionRepository>();
            var actions = repository.GetActions();
            var step = actions.Single(a => a.Id == S1);
            Assert.Equal(new[] { "Subject", "User", "Group", "TicketId" }, step.Properties.Select(p => p.TechnicalName));
            Assert.Equal("who", step.Properties[1].RequiredGroup);
            Assert.Equal("SPSUserClassBase", step.Properties[1].EditorConfiguration.Dd);
            Assert.True(step.Properties[3].IsOutput);
            Assert.Equal(10003, actions.Single(a => a.Id == T1).IntegrationContext);

            var names = repository.GetActionsSchemaLocalization()[S1];
            Assert.Equal("Ticket anlegen", InCulture("de-CH", () => BaseLocalizableService.GetLocalizedAttribute(names, "Name")));
            var titles = repository.GetActionPropertiesSchemaLocalization()[S1Subject];
            Assert.Equal("Betreff", InCulture("de-DE", () => BaseLocalizableService.GetLocalizedAttribute(titles, "Title")));
            Assert.Null(InCulture("en-US", () => BaseLocalizableService.GetLocalizedAttribute(titles, "Title")));
        }

        // an entity is a configuration item when a type of that name exists
        [Fact]
        public void IsEntityCi_asks_the_schema()
        {
            Assert.True(Service.IsEntityCi("SPSUserType"));
            Assert.False(Service.IsEntityCi("SPSUserClassBase"));
        }

        // a XAML workflow must be released before its arguments can be analysed; no method gives nothing
        [Fact]
        public void AnalyseImplementation_needs_a_released_xaml_workflow()
        {
            var ex = Assert.Throws<PandoraException>(() => Service.AnalyseImplementation(new FlowActionImplementationMethod { XamlWorkflow = X1 }));
            Assert.Contains("not released", ex.Message);
            Assert.Null(Service.AnalyseImplementation(new FlowActionImplementationMethod()));
        }

        // a PowerShell script's param block is parsed by the PowerShell engine, which is not here
        [Fact]
        public void AnalyseImplementation_of_a_script_stops_at_the_powershell_engine()
        {
            // the PowerShell packages here are reference assemblies (for the build): deployed, their methods throw null;
            // not deployed, the engine's assembly is missing
            var ex = Record.Exception(() => Service.AnalyseImplementation(new FlowActionImplementationMethod { PowershellScript = "param([Parameter(Mandatory=$true)][string]$Name)" }));
            Assert.True(ex is NullReferenceException || ex is FileNotFoundException && ex.Message.Contains("System.Management.Automation"), ex?.ToString());
        }
    }
}
