/*
 * Tests the cascade deletion rule layer. It covers the deletion query that loads rules for a
 * source class, the rule type wrapper through create, save, load and delete, the pickup converters
 * that map enum values to seeded rows, and ProjectInfo's schema name lookup.
 */
using System;
using System.Linq;
using Valnonex.CUSTCascDel.Core.CL;
using Valnonex.CUSTCascDel.Core.CL.Pickups;
using Valnonex.CUSTCascDel.Core.CL.Queries;
using Valnonex.CUSTCascDel.Core.CL.Types;
using Xunit;

namespace Valnonex.Tests.Part002
{
    /// <summary>The rule query, the rule record wrapper and the pickup converters.</summary>
    public class RuleTests : Part002Fixture
    {
        [Fact]
        public void DeletionQuery_gives_one_result_per_rule_with_its_targets()
        {
            // The source class is passed in single quotes, while the source type is passed without
            // them.
            var query = new DeletionQuery("'CUSTDemoCustomerClassBase'", "CUSTDemoCustomerType").Load();

            // The query returns three raw rows, and Result groups them into two rules.
            Assert.Equal(3, query.ResultRows.Length);
            var rules = query.Result;
            Assert.Equal(new[] { "CUSTDemoContractClassBase", "CUSTDemoLogEntry" }, rules.Select(r => r.TargetClass));
            Assert.Equal("Customer", rules[0].ReversePath);
            // the target type the schema lacks is kept in the list but gives no ID
            Assert.Equal(new[] { "CUSTDemoContractType", "CUSTDemoRetiredType" }, rules[0].TargetsResultList.Select(t => t.TargetType));
            // The target type list keeps both names, but TargetTypeIDs holds only ContractType
            // because the schema has no CUSTDemoRetiredType.
            Assert.Equal(new[] { ContractType }, rules[0].TargetTypeIDs);
            Assert.Empty(rules[1].TargetsResultList);
        }

        [Fact]
        public void A_rule_is_created_with_a_target_saved_loaded_and_deleted()
        {
            // A new rule: its source class and type, its target class, a where clause with a {0}
            // placeholder, and one target type.
            var rule = CustM42DeletionType.Create();
            rule.CustM42DeletionClassBase.SourceClass = "CUSTDemoInvoiceClassBase";
            rule.CustM42DeletionClassBase.SourceType = "CUSTDemoInvoiceType";
            rule.CustM42DeletionClassBase.TargetClass = "CUSTDemoLogEntry";
            rule.CustM42DeletionClassBase.WhereClause = "[CustomerObject] IN ({0})";
            rule.AddCustM42DeletionClassTarget("CUSTDemoCustomerType");
            rule.Save();

            // Once saved, CascadingDeletion.Exists reports a rule for the invoice type id.
            Assert.True(Valnonex.CUSTCascDel.Core.CascadingDeletion.Exists(InvoiceType));
            var loaded = CustM42DeletionType.Load(rule.ObjectId);
            // ToString gives the type name, " : ", and the source class.
            Assert.Equal("CUSTM42DeletionType : CUSTDemoInvoiceClassBase", loaded.ToString());
            Assert.Equal("CUSTDemoCustomerType", loaded.Targets.Keys.Single());
            Assert.Equal("CUSTDemoInvoiceType", loaded.GetObjectType().Name);

            loaded.Delete(false);
            // After Delete, TryLoad finds nothing and Exists turns false again.
            Assert.False(CustM42DeletionType.TryLoad(rule.ObjectId, out _));
            Assert.False(Valnonex.CUSTCascDel.Core.CascadingDeletion.Exists(InvoiceType));
        }

        [Fact]
        public void Pickup_elements_map_the_enum_values_to_the_seeded_rows()
        {
            var status = SpsCommonPickupObjectStatusConverter.Elements;
            // The keys come in enum order, Active_10 before Inactive_20, and map to the seeded
            // descriptions.
            Assert.Equal(new[] { SpsCommonPickupObjectStatus.Active_10, SpsCommonPickupObjectStatus.Inactive_20 }, status.Keys);
            Assert.Equal("in use", status[SpsCommonPickupObjectStatus.Active_10].StateDescription);
            Assert.Equal("Denied", SpsCommonPickupObjectStateReasonConverter.Elements[SpsCommonPickupObjectStateReason.Denied_104].DisplayString);
            // The values keep their order: Valid, then Invalid.
            Assert.Equal(new[] { "Valid", "Invalid" }, PlWeWorkflowEngineValidityPickupConverter.Elements.Values.Select(e => e.DisplayText));
        }

        [Fact]
        public void ProjectInfo_knows_the_schema_names_in_their_own_letter_case()
        {
            // The lookup is case-sensitive. The uppercase schema spelling is found, but the
            // mixed-case "CustM42DeletionType" is not.
            Assert.True(ProjectInfo.IsClassAvailable("CUSTM42DeletionClassBase"));
            Assert.True(ProjectInfo.IsTypeAvailable(CustM42DeletionType.TypeName));
            Assert.False(ProjectInfo.IsTypeAvailable("CustM42DeletionType"));
        }
    }
}
