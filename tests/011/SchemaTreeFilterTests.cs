/*
 * Builds the children of a DataDefinitionViewModel for one sample Order definition under different
 * SchemaTreeViewFilter settings. The tests check which nodes appear, in what order, of which
 * view-model type and with which ASQL expression. Order() returns a fresh definition on each call,
 * so no test sees nodes or lists changed by another. OrderId and PersonId are static so that
 * related definitions and relation targets can refer back to the same IDs. The last test expands a
 * relation through an EntitySchemaCache that already holds its target.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Valnonex.Contracts.Platform.Schema.DataContracts;
using Valnonex.Workflows.Activities.Common.Data;
using Valnonex.Workflows.Activities.Design.ArgumentEditor.Common;
using Valnonex.Workflows.Activities.Design.ArgumentEditor.ViewModel.Schema;
using Xunit;

namespace Valnonex.Tests.Part011
{
    // The schema tree of the object browser: a data definition node lists its display expression,
    // its attributes, relations and related definitions as the filter allows, and each node
    // carries the ASQL expression that selects it.
    public class SchemaTreeFilterTests
    {
        /// <summary>
        /// Order lists itself among its related definitions under OrderId, which lets the tests
        /// check that a definition is not offered as its own relative.
        /// </summary>
        private static readonly Guid OrderId = Guid.NewGuid();
        private static readonly Guid PersonId = Guid.NewGuid();

        /// <summary>
        /// Sample definition with five attributes, of which ID (Id type) and Scan (Binary) are
        /// expected to be left out. It has one relation with a target, one without, and two related
        /// definitions.
        /// </summary>
        private static SchemaDataDefinition Order()
        {
            return new SchemaDataDefinition
            {
                Id = OrderId,
                Name = "Order",
                DisplayExpression = "Number + ' ' + Title",
                Attributes = new List<SchemaAttribute>
                {
                    new SchemaAttribute { Name = "Title", Datatype = AttributeType.Text },
                    new SchemaAttribute { Name = "Amount", Datatype = AttributeType.Decimal },
                    new SchemaAttribute { Name = "ID", Datatype = AttributeType.Id },
                    new SchemaAttribute { Name = "Scan", Datatype = AttributeType.Binary },
                    new SchemaAttribute { Name = "Expression-ObjectID", Datatype = AttributeType.Guid },
                },
                RelationAttributes = new List<SchemaRelationAttribute>
                {
                    new SchemaRelationAttribute { Name = "Customer", Target = new SchemaEntryDescriptor { Id = PersonId, Name = "Person" } },
                    new SchemaRelationAttribute { Name = "UsedInTypeOrder" },
                },
                RelatedDataDefinitions = new List<SchemaEntryDescriptor>
                {
                    new SchemaEntryDescriptor { Id = OrderId, Name = "Order" },
                    new SchemaEntryDescriptor { Id = Guid.NewGuid(), Name = "OrderLine" },
                },
            };
        }

        /// <summary>
        /// Builds a root node with the given filter and materializes its children into a list so
        /// the tests can index them.
        /// </summary>
        private static List<TreeViewItemViewModel> Children(SchemaTreeViewFilter filter)
        {
            return new DataDefinitionViewModel(Order(), filter).Children.ToList();
        }

        [Fact]
        public void Default_filter_lists_display_expression_supported_attributes_and_relations()
        {
            var children = Children(new SchemaTreeViewFilter());

            // Attributes and relations are sorted by name; Id and unsupported types are left out.
            Assert.Equal(new[] { "DisplayString", "Amount", "Expression-ObjectID", "Title", "Customer" }, children.Select(c => c.Title));
            // The display expression node comes first, before the sorted attributes, and the
            // relation follows them. UsedInTypeOrder, which has no Target, is not listed.
            Assert.IsType<DisplayExpressionTreeViewItem>(children[0]);
            Assert.IsType<RelationAttributeViewModel>(children[4]);
        }

        [Fact]
        public void Child_expressions_continue_the_definition_expression()
        {
            var children = Children(new SchemaTreeViewFilter());

            // Attribute and relation nodes prefix their name with the definition's expression
            // T(Order).
            Assert.Equal("T(Order).Amount", ((IDynamicTreeViewItemViewModel)children[1]).Expression);
            Assert.Equal("T(Order).Customer", ((IDynamicTreeViewItemViewModel)children[4]).Expression);
            // The display expression is used as it is.
            Assert.Equal("Number + ' ' + Title", ((IDynamicTreeViewItemViewModel)children[0]).Expression);
        }

        [Fact]
        public void Hidden_groups_are_left_out_and_related_definitions_skip_the_definition_itself()
        {
            // Related definitions come after the attributes. The Order entry among them is skipped
            // because its ID is the root's own, which leaves only OrderLine.
            var children = Children(new SchemaTreeViewFilter { HideRelatons = true, HideDisplayExpression = true, ShowRelatedDataDefinitions = true });

            Assert.Equal(new[] { "Amount", "Expression-ObjectID", "Title", "OrderLine" }, children.Select(c => c.Title));
            Assert.IsType<DataDefinitionViewModel>(children[3]);
        }

        [Fact]
        public void With_attributes_hidden_a_target_definition_offers_its_id_node_for_object_selection()
        {
            // The three filters differ only in their target: Object and Lookup for Order, and
            // Object for Person, which is not the root definition.
            var objectFilter = new SchemaTreeViewFilter { HideAttributes = true, HideRelatons = true, TargetObjectType = SchemaObjectType.Object };
            objectFilter.TargetSchemaDataDefinitions.Add("Order");
            var lookupFilter = new SchemaTreeViewFilter { HideAttributes = true, HideRelatons = true, TargetObjectType = SchemaObjectType.Lookup };
            lookupFilter.TargetSchemaDataDefinitions.Add("Order");
            var otherFilter = new SchemaTreeViewFilter { HideAttributes = true, HideRelatons = true, TargetObjectType = SchemaObjectType.Object };
            otherFilter.TargetSchemaDataDefinitions.Add("Person");

            var objectRoot = new DataDefinitionViewModel(Order(), objectFilter);
            var lookupRoot = new DataDefinitionViewModel(Order(), lookupFilter);

            // For an Object target the only child is the ID attribute, and the root's expression
            // points at it.
            Assert.Equal("ID", Assert.Single(objectRoot.Children).Title);
            Assert.Equal("T(Order).ID", objectRoot.Expression);
            // A Lookup target picks Expression-ObjectID instead, and the expression writes that
            // name in brackets.
            Assert.Equal("Expression-ObjectID", Assert.Single(lookupRoot.Children).Title);
            Assert.Equal("T(Order).[Expression-ObjectID]", lookupRoot.Expression);
            // When the root is not a target definition, hidden attributes and relations leave it
            // with no children.
            Assert.Empty(Children(otherFilter));
            // Only target definitions stay selectable.
            Assert.True(objectRoot.IsSelectionEnabled);
            Assert.False(new DataDefinitionViewModel(Order(), otherFilter).IsSelectionEnabled);
        }
    
        [Fact]
        public void Expanding_a_relation_shows_the_target_attributes_on_the_relation_path()
        {
            // The target definition comes from the tree's cache, so no schema service is asked.
            var cache = new EntitySchemaCache();
            // The cache is keyed by the definition ID as a string.
            cache.DataDefinitionCollection[PersonId.ToString()] = new SchemaDataDefinition
            {
                Id = PersonId,
                Name = "Person",
                Attributes = new List<SchemaAttribute> { new SchemaAttribute { Name = "LastName", Datatype = AttributeType.Text } },
            };
            var customer = new DataDefinitionViewModel(Order(), new SchemaTreeViewFilter { HideDisplayExpression = true }, cache)
                .Children.OfType<RelationAttributeViewModel>().Single();

            // Each level is expanded before its Children are read: the relation node yields the
            // target definition, and expanding that yields its attribute.
            customer.IsExpanded = true;
            var person = (DataDefinitionViewModel)Assert.Single(customer.Children);
            person.IsExpanded = true;

            var lastName = (IDynamicTreeViewItemViewModel)Assert.Single(person.Children);
            // The expression runs through the relation name, not the target definition's name.
            Assert.Equal("T(Order).Customer.LastName", lastName.Expression);
            Assert.Equal("Person", customer.RelatedDataDefinition.Name);
        }
    }
}
