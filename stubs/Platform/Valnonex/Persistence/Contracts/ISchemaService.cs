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

        /// <summary>The IDs of the types the class is part of.</summary>
        Guid[] ClassUsedInTypes(string className);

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

        /// <summary>A type by its ID (text) or, failing that, its name (null when unknown).</summary>
        IConfigurationItem GetConfigurationItemById(string typeId);

        IConfigurationItem GetConfigurationItemById(Guid typeId);

        /// <summary>Every class of the schema (ID, names and role; no attributes).</summary>
        ObjectClassSchema[] GetAllClasses();

        /// <summary>A class with its attributes and relations (null when unknown).</summary>
        ObjectClassSchema GetClass(string className);

        ObjectClassSchema GetClassById(Guid classId);

        /// <summary>The class holding the attribute (Guid.Empty when none does).</summary>
        Guid GetClassIdByAttributeId(Guid attributeId);

        /// <summary>The relation held by the relation attribute with this ID (null when none).</summary>
        RelationSchema GetRelation(Guid relationId);

        IRelation GetRelationById(Guid relationId);

        IDataDefinition GetDataDefinitionById(Guid classId);

        ObjectClass GetClassByName(string className);

        ObjectType GetSpsTypeByName(string typeName);

        /// <summary>Help description of a type: the main class's columns and all its classes as tables.</summary>
        DataObjectInfo GetEntityStructure(string typeName);

        /// <summary>Help description of a class and its columns (null when unknown).</summary>
        TableInfo GetClassStucture(string className);

        /// <summary>The display name of a type.</summary>
        string GetEntityTitle(Guid typeId);

        /// <summary>The described column of a class's attribute (null when unknown).</summary>
        ColumnInfo GetEntityAttribute(string className, string attributeName);

        /// <summary>The display name of an attribute (its name when it has none).</summary>
        string GetAttributeDisplayName(Guid attributeId, System.Globalization.CultureInfo culture);

        /// <summary>Where a relation attribute of a class leads.</summary>
        ObjectReferenceExpression GetObjectReferenceExpression(string className, string relationName);

        /// <summary>The ASQL expression naming an object of the class: the display expression of the class or of the first given type's main class.</summary>
        string GetEntityDisplayNameExpression(string className, string[] typeNames);

        /// <summary>The ASQL expression of an object's name: like the display name expression, else the class's Name column.</summary>
        string GetEntityNameExpression(string className, string[] typeNames);

        /// <summary>The condition the referenced objects of a reference column must meet (null: none).</summary>
        string GetReferenceFilter(string entityTypes, string className, string referenceTo, string expression);
    }
}
