/*
 * Drives the workflow designer's editor view models against schema and object services registered
 * in a per-test DependencyContainer. The constructor swaps ContainerFactory.Resolver to that
 * container, and Dispose puts the previous resolver back. Each test therefore registers its fakes
 * first and only then creates the view model that resolves them. The nested Schema and Objects
 * classes answer only from what a test puts into their public fields.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Valnonex.Contracts.Platform.Data;
using Valnonex.Contracts.Platform.Schema.DataContracts;
using Valnonex.Contracts.Platform.Schema.ServiceContracts;
using Valnonex.Hosting;
using Valnonex.Hosting.Contracts;
using Valnonex.WPF.Controls.Asql;
using Valnonex.Workflows.Activities.Common.Data;
using Valnonex.Workflows.Activities.Design.ArgumentEditor.ViewModel.Schema;
using Valnonex.Workflows.Activities.Design.ArgumentEditor.ViewModel.Asql;
using Valnonex.Workflows.Activities.Design.Controls.Localization;
using Xunit;

namespace Valnonex.Tests.Part011
{
    // The editors' view models as the designer drives them; the schema service answers come from a
    // container of the test's own, where the designer's host resolves the services.
    public class EditorServiceTests : IDisposable
    {
        /// <summary>
        /// Captured in the field initializer, which runs before the constructor body replaces the
        /// resolver.
        /// </summary>
        private readonly IDependencyResolver _previous = ContainerFactory.Resolver;
        private readonly DependencyContainer _container = new DependencyContainer();

        public EditorServiceTests()
        {
            ContainerFactory.Resolver = _container;
        }

        /// <summary>
        /// xUnit creates a new instance for each test and calls Dispose after it, so the global
        /// resolver is restored between tests.
        /// </summary>
        public void Dispose()
        {
            ContainerFactory.Resolver = _previous;
        }

        private sealed class Schema : ISchemaMetaData
        {
            /// <summary>
            /// Lookups by name go through this dictionary, while GetDataDefinitionById scans its
            /// values and compares each Id's string form to the argument.
            /// </summary>
            public readonly Dictionary<string, SchemaDataDefinition> Definitions = new Dictionary<string, SchemaDataDefinition>();
            /// <summary>
            /// Returned by ValidateColumn for every id and expression; it stays null unless a test
            /// sets it.
            /// </summary>
            public SchemaValidationResult Column;

            public SchemaDataDefinition GetDataDefinitionByName(string name) => Definitions.TryGetValue(name, out var d) ? d : null;
            public SchemaDataDefinition GetDataDefinitionById(string id) => Definitions.Values.FirstOrDefault(d => d.Id.ToString() == id);
            public SchemaValidationResult ValidateColumn(string id, string asql) => Column;
            public SchemaValidationResult ValidateCondition(string id, string asql) => null;
            public SchemaConfigurationItem GetConfigurationItemByName(string name) => null;
            public SchemaConfigurationItem GetConfigurationItemById(string id) => null;
            public SchemaFullConfigurationItem GetFullConfigurationItemByName(string name) => null;
            public SchemaEntryDescriptor[] GetConfigurationItems(string startsWith, ConfigurationItemRequestOptions options) => new SchemaEntryDescriptor[0];
            public SchemaEntryDescriptor[] GetDataDefinitions(string startsWith, DataDefinitionRequestOptions options) => new SchemaEntryDescriptor[0];
            public string[] GetCIMandatoryDataDefinitions() => new string[0];
            public Guid[] GetCIsOfDataDefinition(string dataDefinition) => new Guid[0];
        }

        private sealed class Objects : IObjectService
        {
            public JsonDataRow[] Rows = new JsonDataRow[0];

            /// <summary>
            /// Ignores every filter and paging argument and hands back the same preset rows.
            /// </summary>
            public JsonDataRow[] GetFragmentList(string dataDefinition, string where, string columns, int start, int count, string orderBy) => Rows;
        }

        [Fact]
        public void Asql_editor_lists_the_attributes_of_a_related_child_entry()
        {
            var schema = new Schema();
            schema.Definitions["OrderLine"] = new SchemaDataDefinition
            {
                Id = Guid.NewGuid(),
                Name = "OrderLine",
                Attributes = new List<SchemaAttribute> { new SchemaAttribute { Name = "Quantity", Datatype = AttributeType.Decimal } },
            };
            // Registered before the view model is created, which the test relies on to reach this
            // schema.
            _container.RegisterInstance<ISchemaMetaData>(schema);

            // The cast assumes the view model's provider is a DefaultVerificationProvider; any
            // other type fails the test with InvalidCastException.
            var metadata = ((DefaultVerificationProvider)new AsqlEditorViewModel().VerificationProvider).MetadataProvider;

            // GetTypeChilds names the composition's definitions "Related" + name.
            Assert.Equal(new[] { "Quantity" }, metadata.GetAttributes("RelatedOrderLine").Select(a => a.Name));
        }

        [Fact]
        public void Localized_text_editor_is_valid_again_once_the_default_text_is_filled_in()
        {
            // Two cultures with no stored texts, and the default and selected culture are the
            // same, so SelectedText edits the default text.
            var popup = new LocalizationPopupViewModel(new[] { 1033, 1031 }, new Dictionary<int, string>()) { DefaultLanguage = 1033, SelectedCulture = 1033 };

            // A whitespace-only default text counts as missing: the save command is disabled and
            // the popup reports itself invalid.
            popup.SelectedText = " ";
            Assert.False(popup.SaveCommand.CanExecute(null));
            Assert.False(popup.IsValid);

            popup.SelectedText = "Ticket";
            Assert.True(popup.SaveCommand.CanExecute(null));
            Assert.True(popup.IsValid);
        }

        [Fact]
        public void Static_tree_lists_records_without_display_text_or_child_count_as_expandable_nodes()
        {
            // ValidateColumn is made to succeed so that the parent column passes validation.
            var schema = new Schema { Column = new SchemaValidationResult { IsValid = true } };
            schema.Definitions["Location"] = new SchemaDataDefinition { Id = Guid.NewGuid(), Name = "Location" };
            // The parent column names no attribute, so the rows carry no child count.
            var rows = new[] { "Berlin", (object)DBNull.Value }.Select(display => new JsonDataRow { Row = { ["ID"] = Guid.NewGuid(), ["DisplayExpression"] = display } });
            _container.RegisterInstance<ISchemaMetaData>(schema);
            // Both fakes are registered before the tree item is built, and the object service
            // returns the two rows for any query.
            _container.RegisterInstance<IObjectService>(new Objects { Rows = rows.ToArray() });

            var top = new TopStaticTreeViewItemViewModel(new SchemaObjectDescriptor(Guid.Empty, SchemaObjectType.Object, "Location"), string.Empty, "Parent", null, null, false);

            // The DBNull display text comes out as an empty string and is listed before Berlin.
            Assert.Equal(new[] { "", "Berlin" }, top.Children.Select(c => c.ToString()));
            Assert.All(top.Children, c => Assert.True(c.HasDummyChild));
        }
    }
}
