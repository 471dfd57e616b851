/*
 * Tests ComplianceRuleInvoker against the EngineProxy stub, which records compliance rule events,
 * rule changes and disabled rules. Invoke should record one event with an item for each object.
 * Publish should disable the rule and then enable it.
 */
using System;
using System.Linq;
using talnerex.SPS.Engines;
using Valnonex.CUSTUtility.Core;
using Xunit;

namespace Valnonex.Tests.Part003
{
    public class ComplianceRuleTests : Part003Fixture
    {
        [Fact]
        public void Invoke_raises_one_event_item_per_object_for_the_rule()
        {
            // Random ids keep these entries apart from anything else the stub has recorded.
            Guid type = Guid.NewGuid(), a = Guid.NewGuid(), b = Guid.NewGuid();
            ComplianceRuleInvoker.Invoke(ComplianceRuleInvoker.ExpireKbArticle, type, a, b);

            // The newest recorded event is the one this Invoke raised.
            var raised = EngineProxy.ComplianceRules.Events.Last();
            Assert.Equal(ComplianceRuleInvoker.ExpireKbArticle, raised.RuleObjectId);
            // The items keep the order of the object ids passed in, and each item carries the type
            // id.
            Assert.Equal(new[] { a, b }, raised.Items.Select(i => i.ObjectId));
            Assert.All(raised.Items, i => Assert.Equal(type, i.TypeId));
        }

        [Fact]
        public void Publish_switches_the_rule_off_and_on_again()
        {
            Guid rule = Guid.NewGuid();
            var result = ComplianceRuleInvoker.Publish(rule);

            Assert.True(result.Ok);
            // Only changes for this rule are kept. They must read Disable and then Enable, in that
            // order.
            Assert.Equal(new[] { "Disable:" + rule, "Enable:" + rule }, EngineProxy.ComplianceRules.RuleChanges.Where(c => c.EndsWith(rule.ToString())));
            // The rule ends up enabled.
            Assert.DoesNotContain(rule, EngineProxy.ComplianceRules.DisabledRules);
        }
    }
}
