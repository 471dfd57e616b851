// Stand-in for the application platform: read access to the schema by name.
using talnerex.SPS.DataLayer.Schema.Internal;

namespace Valnonex.Persistence.Contracts
{
    public interface ISchemaServiceReader
    {
        bool ClassExists(string className);
        bool ClassHasAttribute(string className, string attributeName);
        bool TypeExists(string typeName);
        IDataDefinition GetDataDefinitionByName(string className);
        IConfigurationItem GetConfigurationItemByName(string typeName);
    }
}
