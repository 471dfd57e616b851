// Stand-in for the application platform.
using System;
using Valnonex.Contracts.Platform.Schema.DataContracts;
namespace Valnonex.Contracts.Platform.Schema.ServiceContracts
{
    public interface ISchemaMetaData
    {
        SchemaConfigurationItem GetConfigurationItemByName(string name);
        SchemaConfigurationItem GetConfigurationItemById(string id);
        SchemaFullConfigurationItem GetFullConfigurationItemByName(string name);
        SchemaDataDefinition GetDataDefinitionByName(string name);
        SchemaDataDefinition GetDataDefinitionById(string id);
        SchemaEntryDescriptor[] GetConfigurationItems(string startsWith, ConfigurationItemRequestOptions options);
        SchemaEntryDescriptor[] GetDataDefinitions(string startsWith, DataDefinitionRequestOptions options);
        SchemaValidationResult ValidateColumn(string id, string asql);
        SchemaValidationResult ValidateCondition(string id, string asql);
        string[] GetCIMandatoryDataDefinitions();
        Guid[] GetCIsOfDataDefinition(string dataDefinition);
    }
}
