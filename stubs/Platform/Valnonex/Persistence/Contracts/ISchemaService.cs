// Stand-in for the application platform.
using System;

namespace Valnonex.Persistence.Contracts
{
    /// <summary>Reads the schema (types, classes, attributes).</summary>
    public interface ISchemaService
    {
        SchemaObjectInfo GetType(string typeName);
    
        string GetTypeNameById(Guid typeId);
    }
}
