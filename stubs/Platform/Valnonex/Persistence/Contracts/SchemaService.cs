// Stand-in for the application platform: the schema service over the seeded schema tables (SPSDataEngineSchemaReader); conditions and columns are checked by running them.
using System;
using System.Linq;
using Stubs.Data;
using talnerex.SPS.DataLayer;
using talnerex.SPS.DataLayer.Schema;
using talnerex.SPS.DataLayer.Schema.Internal;
using Valnonex.Contracts.Platform.Schema.DataContracts;

namespace Valnonex.Persistence.Contracts
{
    public class SchemaService : ISchemaService
    {
        public SchemaObjectInfo GetType(string typeName)
        {
            if (typeName == null || !SPSDataEngineSchemaReader.ObjectTypes.TryGetValue(typeName, out ObjectType type)) return null;
            var info = new SchemaObjectInfo { Id = type.ID, Name = type.Name, DisplayName = type.DisplayName ?? type.Name, IsSimpleType = type.RelatedClasses.Count <= 1 };
            if (type.BaseDataDefinition != null)
                info.MainClass = new ObjectClassSchema { Id = type.BaseDataDefinition.ID, Name = type.BaseDataDefinition.Name, InternalName = type.BaseDataDefinition.Name, Title = type.BaseDataDefinition.DisplayName };
            info.RelatedClasses.AddRange(type.RelatedClasses.Select(c => new RelatedClassSchema
            {
                Id = c.ID, Name = c.Name, InternalName = c.Name, Title = c.DisplayName,
                Cardinality = c.IsUsedMultipleInAnyType ? Cardinality.ZeroToMany : Cardinality.ZeroToOne,
            }));
            return info;
        }

        public string GetTypeNameById(Guid typeId) => SPSDataEngineSchemaReader.TypeGetNameFromID(typeId);

        public ObjectTypeInfo GetTypeByName(string typeName) =>
            typeName != null && SPSDataEngineSchemaReader.ObjectTypes.TryGetValue(typeName, out ObjectType type) ? ToInfo(type) : null;

        public ObjectTypeInfo GetTypeById(Guid typeId) =>
            SPSDataEngineSchemaReader.ObjectTypes.TryGetValue(typeId, out ObjectType type) ? ToInfo(type) : null;

        public ObjectTypeInfo[] GetAllTypes() => SPSDataEngineSchemaReader.ObjectTypes.Select(ToInfo).ToArray();

        public Guid GetTypeIdByName(string typeName) => SPSDataEngineSchemaReader.TypeGetIDFromName(typeName);

        public Guid GetClassIdFromName(string className) => SPSDataEngineSchemaReader.ClassGetIDFromName(className);

        public bool TypeExists(string typeName) => typeName != null && SPSDataEngineSchemaReader.TypeExists(typeName);

        public bool ClassExists(string className) => className != null && SPSDataEngineSchemaReader.ClassExists(className);

        public bool PickupExists(string className) =>
            className != null && SPSDataEngineSchemaReader.ObjectClasses.TryGetValue(className, out ObjectClass c)
            && (c.ClassType == ObjectClassType.PickupTable || c.ClassType == ObjectClassType.Pickup || c.ClassType == ObjectClassType.PickUp);

        public bool ClassHasAttribute(string className, string attributeName) => SPSDataEngineSchemaReader.ClassHasAttribute(className, attributeName);

        public string[] ClassUsedInTypes(string className) =>
            className != null && SPSDataEngineSchemaReader.ObjectClasses.TryGetValue(className, out ObjectClass c) ? c.UsedInTypes.Select(t => t.Name).ToArray() : new string[0];

        public string GetClassDisplayExpression(string className) =>
            className == null ? null : SPSDataEngineSchemaReader.ClassGetMetaInfo(className, "DisplayExpression");

        public string GetTypeDisplayExpression(string typeName) =>
            typeName != null && SPSDataEngineSchemaReader.ObjectTypes.TryGetValue(typeName, out ObjectType t) && t.BaseDataDefinition != null
                ? GetClassDisplayExpression(t.BaseDataDefinition.Name)
                : null;

        public SchemaValidationResult ValidateCondition(string className, string condition) =>
            Validate(() => SqlDb.Query(Asql.Select(className, "COUNT(1) AS Cnt", condition, null, 0, false, 0), null));

        public SchemaValidationResult ValidateColumns(string className, string columns) =>
            Validate(() => SqlDb.Query(Asql.Select(className, columns, null, null, 1, false, 0), null));

        public IConfigurationItem GetConfigurationItemByName(string typeName) =>
            typeName != null && SPSDataEngineSchemaReader.ObjectTypes.TryGetValue(typeName, out ObjectType t) ? t : null;

        public IDataDefinition GetDataDefinitionByName(string className) =>
            className != null && SPSDataEngineSchemaReader.ObjectClasses.TryGetValue(className, out ObjectClass c) ? c : null;

        private static SchemaValidationResult Validate(Action run)
        {
            try
            {
                run();
                return new SchemaValidationResult { IsValid = true };
            }
            catch (Exception ex)
            {
                return new SchemaValidationResult { IsValid = false, ErrorMessage = ex.Message };
            }
        }

        private static ObjectTypeInfo ToInfo(ObjectType type) => new ObjectTypeInfo
        {
            Id = type.ID,
            InternalName = type.Name,
            DisplayName = type.DisplayName ?? type.Name,
            MainClassName = type.BaseDataDefinition?.Name,
        };
    }
}
