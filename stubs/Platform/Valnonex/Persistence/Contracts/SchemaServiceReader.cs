// Stand-in for the application platform: the schema reader over the seeded schema tables (SPSDataEngineSchemaReader).
using talnerex.SPS.DataLayer;
using talnerex.SPS.DataLayer.Schema.Internal;

namespace Valnonex.Persistence.Contracts
{
    public class SchemaServiceReader : ISchemaServiceReader
    {
        public bool ClassExists(string className) => SPSDataEngineSchemaReader.ClassExists(className);
        public bool ClassHasAttribute(string className, string attributeName) => SPSDataEngineSchemaReader.ClassHasAttribute(className, attributeName);
        public bool TypeExists(string typeName) => SPSDataEngineSchemaReader.TypeExists(typeName);
        public IDataDefinition GetDataDefinitionByName(string className) => SPSDataEngineSchemaReader.ObjectClasses.TryGetValue(className, out ObjectClass c) ? c : null;
        public IConfigurationItem GetConfigurationItemByName(string typeName) => SPSDataEngineSchemaReader.ObjectTypes.TryGetValue(typeName, out ObjectType t) ? t : null;
    }
}
