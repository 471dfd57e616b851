/*
 * Loads a JSON flow document through IDocumentContextLoader. Each stored item becomes a concrete
 * activity-item type chosen by its Name and gets a Position counted from 1 in array order. The
 * trigger can be found by id like an action, an input written as a triple-brace expression parses
 * to a DynamicObjectValueType, and a null document gives an empty action list.
 */
using System.Linq;
using Valnonex.DWP.Workflows.Contracts.Document.ActivityItems;
using Valnonex.DWP.Workflows.Contracts.Document.Context;
using Valnonex.DWP.Workflows.Contracts.Transformation.ValueTypes;
using Xunit;

namespace Valnonex.Tests.Part004
{
    /// <summary>Reading a stored flow document (reading a flow, its validation and its display values read it before anything else).</summary>
    public class DocumentTests : Part004Fixture
    {
        /// <summary>
        /// a1 is an if_else whose Then points to a2, a3 is a loop starting at a2, and a2's Subject
        /// holds an escaped JSON object inside triple braces.
        /// </summary>
        private const string Document = @"{
  ""Trigger"": { ""Id"": ""t"", ""Name"": ""OnRecordCreation"" },
  ""Actions"": [
    { ""Id"": ""a1"", ""Name"": ""if_else"", ""Then"": ""a2"", ""Prev"": [""t""] },
    { ""Id"": ""a2"", ""Name"": ""create_ticket"", ""Prev"": [""a1""],
      ""Inputs"": { ""Subject"": ""{{{\""Kind\"":\""DynamicObject\"",\""ActionId\"":\""t\"",\""BaseId\"":\""ObjectContexts\""}}}"" } },
    { ""Id"": ""a3"", ""Name"": ""loop"", ""LoopStart"": ""a2"" }
  ]
}";

        // the stored items become their concrete kinds (by name) and are numbered in order from 1
        [Fact]
        public void Load_reads_the_item_kinds_and_positions()
        {
            var context = Get<IDocumentContextLoader>().Load(Document);
            var actions = context.Document.Actions;
            Assert.IsType<IfElseFlowActivityItem>(actions[0]);
            Assert.Equal("a2", ((IfElseFlowActivityItem)actions[0]).Then);
            Assert.IsType<ForEachActivityItem>(actions[2]);
            // Positions follow array order: a1, a2 and a3 get 1, 2 and 3.
            Assert.Equal(new[] { 1, 2, 3 }, actions.Select(a => a.Position));
            // GetAction returns the trigger by its id "t" as the same instance, not a copy.
            Assert.Same(context.Document.Trigger, context.Document.GetAction("t"));

            // ToValueType parses the braced JSON, and ActionId and BaseId come from its fields.
            var subject = (DynamicObjectValueType)actions[1].GetValue("Subject").ToValueType();
            Assert.Equal("t", subject.ActionId);
            Assert.Equal("ObjectContexts", subject.BaseId);
            Assert.True(actions[1].ContainsPropertyValue("Subject"));
            Assert.False(actions[1].ContainsPropertyValue("Missing"));

            // A null document still yields a document with an empty, non-null action list.
            Assert.Empty(Get<IDocumentContextLoader>().Load(null).Document.Actions);
        }
    }
}
