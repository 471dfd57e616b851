using System;
using System.Collections.Generic;
using System.Linq;
using Valnonex.Contracts.Platform.Schema.DataContracts;
using Valnonex.Contracts.Platform.Schema.ServiceContracts;
using Valnonex.Hosting;
using Valnonex.Hosting.Contracts;
using Valnonex.WPF.Controls.Asql;
using Valnonex.Workflows.Activities.Design.ArgumentEditor.ViewModel.Asql;
using Valnonex.Workflows.Activities.Design.Controls.Localization;
using Xunit;

namespace Valnonex.Tests.Part011
{
    // The editors' view models as the designer drives them; the schema service answers come from a
    // container of the test's own, where the designer's host resolves the services.
    public class EditorServiceTests : IDisposable
    {
        private readonly IDependencyResolver _previous = ContainerFactory.Resolver;
        private readonly DependencyContainer _container = new DependencyContainer();

        public EditorServiceTests()
        {
            ContainerFactory.Resolver = _container;
        }

        public void Dispose()
        {
            ContainerFactory.Resolver = _previous;
        }

        private sealed class Schema : ISchemaMetaData
        {
            public readonly Dictionary<string, SchemaDataDefinition> Definitions = new Dictionary<string, SchemaDataDefinition>();

            public SchemaDataDefinition GetDataDefinitionByName(string name) => Definitions.TryGetValue(name, out var d) ? d : null;
            public SchemaDataDefinition GetDataDefinitionById(string id) => Definitions.Values.FirstOrDefault(d => d.Id.ToString() == id);
            public SchemaValidationResult ValidateColumn(string id, string asql) => null;
            public SchemaValidationResult ValidateCondition(string id, string asql) => null;
            public SchemaConfigurationItem GetConfigurationItemByName(string name) => null;
            public SchemaConfigurationItem GetConfigurationItemById(string id) => null;
            public SchemaFullConfigurationItem GetFullConfigurationItemByName(string name) => null;
            public SchemaEntryDescriptor[] GetConfigurationItems(string startsWith, ConfigurationItemRequestOptions options) => new SchemaEntryDescriptor[0];
            public SchemaEntryDescriptor[] GetDataDefinitions(string startsWith, DataDefinitionRequestOptions options) => new SchemaEntryDescriptor[0];
            public string[] GetCIMandatoryDataDefinitions() => new string[0];
            public Guid[] GetCIsOfDataDefinition(string dataDefinition) => new Guid[0];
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
            _container.RegisterInstance<ISchemaMetaData>(schema);

            var metadata = ((DefaultVerificationProvider)new AsqlEditorViewModel().VerificationProvider).MetadataProvider;

            // GetTypeChilds names the composition's definitions "Related" + name.
            Assert.Equal(new[] { "Quantity" }, metadata.GetAttributes("RelatedOrderLine").Select(a => a.Name));
        }

        [Fact]
        public void Localized_text_editor_is_valid_again_once_the_default_text_is_filled_in()
        {
            var popup = new LocalizationPopupViewModel(new[] { 1033, 1031 }, new Dictionary<int, string>()) { DefaultLanguage = 1033, SelectedCulture = 1033 };

            popup.SelectedText = " ";
            Assert.False(popup.SaveCommand.CanExecute(null));
            Assert.False(popup.IsValid);

            popup.SelectedText = "Ticket";
            Assert.True(popup.SaveCommand.CanExecute(null));
            Assert.True(popup.IsValid);
        }
    }
}
