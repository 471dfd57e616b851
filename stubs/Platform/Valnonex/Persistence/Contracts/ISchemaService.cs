// Stand-in for the application platform.
using System;
using Valnonex.Contracts.Platform.Schema.DataContracts;
using talnerex.SPS.DataLayer.Schema.Internal;

namespace Valnonex.Persistence.Contracts
{
    /// <summary>Reads the schema (types, classes, attributes).</summary>
    public interface ISchemaService
    {
        SchemaObjectInfo GetType(string typeName);
    
        string GetTypeNameById(Guid typeId);

        ObjectTypeInfo GetTypeByName(string typeName);

        ObjectTypeInfo GetTypeById(Guid typeId);

        ObjectTypeInfo[] GetAllTypes();

        Guid GetTypeIdByName(string typeName);

        Guid GetClassIdFromName(string className);

        bool TypeExists(string typeName);

        bool ClassExists(string className);

        /// <summary>True for a pickup (value list) class.</summary>
        bool PickupExists(string className);

        bool ClassHasAttribute(string className, string attributeName);

        /// <summary>The names of the types the class is part of.</summary>
        string[] ClassUsedInTypes(string className);

        /// <summary>The class's display expression (meta information DisplayExpression; null when none).</summary>
        string GetClassDisplayExpression(string className);

        /// <summary>The display expression of a type's main class.</summary>
        string GetTypeDisplayExpression(string typeName);

        /// <summary>Checks an ASQL condition against a class by running it.</summary>
        SchemaValidationResult ValidateCondition(string className, string condition);

        /// <summary>Checks an ASQL column list against a class by running it.</summary>
        SchemaValidationResult ValidateColumns(string className, string columns);

        IConfigurationItem GetConfigurationItemByName(string typeName);

        IDataDefinition GetDataDefinitionByName(string className);
    }
}
