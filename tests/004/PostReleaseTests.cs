/*
 * Runs each post-release action directly against the fixture's container, passing the released
 * flow Onboarding and a document that holds nothing but a trigger. It then reads the compliance
 * rules, clauses and activations the action left in the SQL tables. The constructor adds the
 * workflow repository's seed after the fixture has started the platform, so the XAML workflow and
 * the flow's earlier rule and activation are present before an action runs. Trigger parameters are
 * built from static values by Parameter, and the schedule tests nest theirs in a Dto map.
 */
using System;
using System.Data;
using System.Linq;
using Valnonex.DWP.Workflows.BizLogic.PostReleaseActions;
using Valnonex.DWP.Workflows.Contracts.DataContracts;
using Valnonex.DWP.Workflows.Contracts.DataContracts.Actions;
using Valnonex.DWP.Workflows.Contracts.NewDocument;
using Valnonex.DWP.Workflows.Contracts.NewDocument.Items;
using Valnonex.DWP.Workflows.Contracts.NewDocument.Parameters;
using Xunit;

namespace Valnonex.Tests.Part004
{
    /// <summary>The step a release (or activation) runs for the flow's trigger, on the document it builds.</summary>
    public class PostReleaseTests : Part004Fixture
    {
        /// <summary>
        /// R1 is the flow's rule before an action runs; a replacement must not keep its id.
        /// </summary>
        private static readonly Guid W1 = Id("8f10", 1), R1 = Id("8f30", 1);

        /// <summary>W1 released as the XAML workflow "Sample.Approval" of the workflow repository's seed (tests/001).</summary>
        private static readonly FlowXamlInfo Onboarding = new FlowXamlInfo { Id = W1, Name = "Onboarding", Status = 3010, XamlObjectId = new Guid("01000000-0000-4000-8b00-000000000011") };

        public PostReleaseTests()
        {
            // The base constructor has already started the platform, so this script runs on its
            // database.
            Stubs.Data.SqlDb.RunScript(System.IO.File.ReadAllText(System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "001", "seed.sql")));
        }

        /// <summary>
        /// Each argument becomes one static value; with no arguments the parameter is present but
        /// empty, as ProcessingTime and the second Schedule are.
        /// </summary>
        private static FlowItemParameterExpressionBuilder Parameter(string name, params object[] values) => new FlowItemParameterExpressionBuilder
        {
            Name = name,
            Values = values.Select(v => new ExpressionBuilderValueInfo { Value = new ExpressionBuilderValue { StaticValue = new StaticValue { Value = v } } }).ToArray()
        };

        /// <summary>A document made without its constructor: its variables and actions hold WF4 types, which Mono cannot
        /// load (the post-release steps read neither).</summary>
        private static FlowDocument Document(FlowTrigger trigger)
        {
            // GetUninitializedObject runs no constructor or field initializer, so every member but
            // Trigger stays at its default.
            var document = (FlowDocument)System.Runtime.Serialization.FormatterServices.GetUninitializedObject(typeof(FlowDocument));
            document.Trigger = trigger;
            return document;
        }

        /// <summary>
        /// Select without a filter returns every row of the table.
        /// </summary>
        private static DataRow[] Rules() => Stubs.Data.SqlDb.Query("SELECT * FROM SPSComplianceRuleClassBase", null).Select();

        // an item-created trigger replaces the flow's compliance rules by one that starts its XAML workflow when an item of
        // the trigger's types is created
        [Fact]
        public void Item_created_trigger_replaces_the_flows_rules()
        {
            // The CI parameter names the type and adds an empty second value, which yields no
            // clause of its own in the condition asserted below.
            var document = Document(new FlowTrigger { Name = "OnRecordCreation", Parameters = new FlowItemParameter[] { Parameter("CI", "SPSUserType", ""), Parameter("ProcessingTime") } });
            new ItemCreatedTriggerPostReleaseAction(Container).Execute(Onboarding, document);

            var rule = Rules().Single();
            // The rule left has a new id, so R1 was removed rather than rewritten.
            Assert.NotEqual(R1, rule["Expression-ObjectID"]);
            // The name joins the flow's name, its id and the kind of trigger.
            Assert.Equal($"Trigger for Workflow Onboarding {W1} - Create", rule["Name"]);
            Assert.Equal("(UsedInTypeSPSUserType IS NOT NULL)", rule["Condition"]);
            var action = Stubs.Data.SqlDb.Query("SELECT Template FROM SPSComplianceRuleActions", null).Select().Single();
            // The rule's action template refers to the XAML workflow whose object id Onboarding
            // carries.
            Assert.Contains("Sample.Approval", action["Template"].ToString());
        }

        // a trigger condition of two sibling groups: each group's clause gets its own order number
        [Fact]
        public void Item_created_trigger_numbers_the_clauses_of_sibling_groups_apart()
        {
            // Each group holds one condition with the given operator and a dynamic value on its
            // left.
            ConditionItem Group(ConditionOperator op) => new ConditionItem { Items = new[] { new ConditionItem { ConditionOperator = op, Left = new[] { new ExpressionBuilderValueInfo {
                Value = new DynamicValueItemDescriptor { Items = new[] { new DynamicItemValue { Value = "04000000-0000-4000-8a00-000000000022" } } } } } } } };
            var condition = new FlowItemParameterCondition { Name = "Condition", Value = new ConditionItem { Items = new[] { Group(ConditionOperator.IsEmpty), Group(ConditionOperator.IsNotEmpty) } } };
            var document = Document(new FlowTrigger { Name = "OnRecordCreation", Parameters = new FlowItemParameter[] { Parameter("CI", "SPSUserType"), Parameter("ProcessingTime"), condition } });
            new ItemCreatedTriggerPostReleaseAction(Container).Execute(Onboarding, document);

            var orders = Stubs.Data.SqlDb.Query("SELECT [Order] FROM SPSComplianceRuleConditionClause ORDER BY [Order]", null).Select();
            // The clauses are numbered 0 and 1 rather than 0 twice, so the count runs on from one
            // group to the next.
            Assert.Equal(new[] { 0, 1 }, orders.Select(c => Convert.ToInt32(c["Order"])));
        }

        // an item-updated trigger's rule is processed in controlled updates, at the trigger's processing time
        [Fact]
        public void Item_updated_trigger_watches_changes()
        {
            // ProcessingTime is given as enumeration value 2, not as a plain value.
            var processingTime = new FlowItemParameterExpressionBuilder { Name = "ProcessingTime", Values = new[] { new ExpressionBuilderValueInfo { Value = new ExpressionBuilderValue { StaticValue = new StaticValue { EnumerationValue = 2 } } } } };
            var document = Document(new FlowTrigger { Name = "OnRecordUpdate", Parameters = new FlowItemParameter[] { Parameter("CI", "SPSUserType"), processingTime } });
            new ItemUpdatedTriggerPostReleaseAction(Container).Execute(Onboarding, document);

            var rule = Rules().Single();
            Assert.Equal($"Trigger for Workflow Onboarding {W1} - Update", rule["Name"]);
            // The enumeration value 2 of ProcessingTime is stored as the rule's execution mode 2.
            Assert.Equal(2, Convert.ToInt32(rule["ExecutionMode"]));
        }

        // a major-incident trigger adds a create and a change rule on incidents, each opened by the two proposal clauses
        [Fact]
        public void Major_incident_trigger_adds_a_create_and_a_change_rule()
        {
            // The trigger carries no parameters; the action needs none.
            new MajorIncidentTriggerPostReleaseAction(Container).Execute(Onboarding, Document(new FlowTrigger { Name = "Major Incident Proposal Available" }));

            // Sorting by name puts the Create rule first, so rules[1] is the Update rule.
            var rules = Rules().OrderBy(r => r["Name"]).ToArray();
            Assert.Equal(new[] { "Create", "Update" }, rules.Select(r => r["Name"].ToString().Split(' ').Last()));
            Assert.All(rules, r => Assert.Equal("(UsedInTypeSPSActivityTypeIncident IS NOT NULL)", r["Condition"]));
            var clauses = Stubs.Data.SqlDb.Query("SELECT [Expression-ObjectID], AttributePath, Operator FROM SPSComplianceRuleConditionClause ORDER BY [Order], Operator", null).Select();
            // Each entry is the last segment of the attribute path and the operator: two source
            // clauses that differ in operator, 1 and 2, and two status clauses both with operator
            // 0.
            Assert.Equal(new[] { "MajorIncidentProposalSource:1", "MajorIncidentProposalSource:2", "MajorIncidentProposalStatus:0", "MajorIncidentProposalStatus:0" },
                clauses.Select(c => c["AttributePath"].ToString().Split('.').Last() + ":" + c["Operator"]));
            // In this order the source clause with operator 2 comes second, and it belongs to the
            // Update rule, so the two rules differ in that operator.
            Assert.Equal(rules[1]["Expression-ObjectID"], clauses[1]["Expression-ObjectID"]);
        }

        // a schedule trigger replaces the flow's engine activation by one that starts its XAML workflow on the schedule;
        // without a schedule the old one is removed all the same
        [Fact]
        public void Schedule_trigger_replaces_the_activation()
        {
            // The schedule's parts sit in the Dto map by name: a cycle of 1 and a start date.
            var schedule = new FlowItemParameterExpressionBuilder
            {
                Name = "Schedule",
                Dto = new System.Collections.Generic.Dictionary<string, FlowItemParameter[]> { ["Cycle"] = new FlowItemParameter[] { Parameter("Cycle", "1") }, ["Start"] = new FlowItemParameter[] { Parameter("Start", "2026-02-01") } }
            };
            new ScheduleTriggerPostReleaseAction(Container).Execute(Onboarding, Document(new FlowTrigger { Name = "On a schedule", Parameters = new FlowItemParameter[] { schedule } }));

            var activation = Stubs.Data.SqlDb.Query("SELECT * FROM PLBEActivationClassBase WHERE Name LIKE 'Schedule for Workflow %'", null).Select().Single();
            // The activation's id differs from Id("8f40", 0xa1), so that record is not reused for
            // the new schedule.
            Assert.NotEqual(Id("8f40", 0xa1), activation["ID"]);
            Assert.Equal($"Schedule for Workflow Onboarding {W1}", activation["Name"]);
            // Exactly one task is linked to the new activation through its object id.
            Assert.Single(Stubs.Data.SqlDb.Query($"SELECT * FROM PLBEActivationClassTask WHERE [Expression-ObjectID] = '{activation["Expression-ObjectID"]}'", null).Select());
            Assert.NotEmpty(Stubs.Data.SqlDb.Query("SELECT * FROM PLBEActivationClassSchedule", null).Select());

            // This second run gets an empty Schedule parameter, and the activation it removes is
            // the one the first run stored.
            new ScheduleTriggerPostReleaseAction(Container).Execute(Onboarding, Document(new FlowTrigger { Name = "On a schedule", Parameters = new FlowItemParameter[] { Parameter("Schedule") } }));
            Assert.Empty(Stubs.Data.SqlDb.Query("SELECT * FROM PLBEActivationClassBase WHERE Name LIKE 'Schedule for Workflow %'", null).Select());
        }

        // a days-of-week entry without a value does not stop the release: the new activation is stored
        [Fact]
        public void Schedule_trigger_with_an_empty_day_of_week_stores_the_activation()
        {
            // DaysOfWeek lists one entry with 1 and one with no value at all.
            var schedule = new FlowItemParameterExpressionBuilder
            {
                Name = "Schedule",
                Dto = new System.Collections.Generic.Dictionary<string, FlowItemParameter[]>
                {
                    ["Cycle"] = new FlowItemParameter[] { Parameter("Cycle", "1") },
                    ["DaysOfWeek"] = new FlowItemParameter[] { Parameter("DaysOfWeek", "1"), Parameter("DaysOfWeek") }
                }
            };
            new ScheduleTriggerPostReleaseAction(Container).Execute(Onboarding, Document(new FlowTrigger { Name = "On a schedule", Parameters = new FlowItemParameter[] { schedule } }));

            Assert.Single(Stubs.Data.SqlDb.Query("SELECT * FROM PLBEActivationClassBase WHERE Name LIKE 'Schedule for Workflow %'", null).Select());
        }
    }
}
