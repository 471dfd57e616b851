// Stand-in for the application platform: the schema service over the seeded schema tables (SPSDataEngineSchemaReader); conditions and columns are checked by running them.
using System;
using System.Linq;
using Stubs.Data;
using talnerex.SPS.DataLayer;
using talnerex.SPS.DataLayer.Schema;
using talnerex.SPS.DataLayer.Schema.Internal;
using Valnonex.Contracts.Platform.Schema.DataContracts;
using Valnonex.Services.Description.Contracts;
using AttributeType = talnerex.SPS.DataLayer.Schema.AttributeType;

namespace Valnonex.Persistence.Contracts
{
    public class SchemaService : ISchemaService
    {
        public SchemaObjectInfo GetType(string typeName)
        {
            if (typeName == null || !SPSDataEngineSchemaReader.ObjectTypes.TryGetValue(typeName, out ObjectType type)) return null;
            var info = new SchemaObjectInfo { Id = type.ID, Name = type.Name, DisplayName = type.DisplayName ?? type.Name, IsSimpleType = type.RelatedClasses.Count <= 1 };
            // the protection flags of the type: its meta information "ProtectionLevel" (a number; none when absent)
            if (int.TryParse(SPSDataEngineSchemaReader.TypeGetMetaInfo(type.ID, "ProtectionLevel"), out int protection)) info.ProtectionLevel = (ProtectionLevel)protection;
            if (type.BaseDataDefinition != null)
                info.MainClass = new ObjectClassSchema { Id = type.BaseDataDefinition.ID, Name = type.BaseDataDefinition.Name, InternalName = type.BaseDataDefinition.Name, Title = type.BaseDataDefinition.DisplayName };
            info.RelatedClasses.AddRange(type.RelatedClasses.Select(c => new RelatedClassSchema
            {
                Id = c.ID, Name = c.Name, InternalName = c.Name, Title = c.DisplayName,
                Cardinality = c == type.BaseDataDefinition ? Cardinality.OneToOne : c.IsUsedMultipleInAnyType ? Cardinality.ZeroToMany : Cardinality.ZeroToOne,
                ClassType = ToClassType(c),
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

        public Guid[] ClassUsedInTypes(string className) =>
            className != null && SPSDataEngineSchemaReader.ObjectClasses.TryGetValue(className, out ObjectClass c) ? c.UsedInTypes.Select(t => t.ID).ToArray() : new Guid[0];

        public string GetClassDisplayExpression(string className) =>
            className == null ? null : SPSDataEngineSchemaReader.ClassGetMetaInfo(className, "DisplayExpression");

        public string GetTypeDisplayExpression(string typeName) =>
            typeName != null && SPSDataEngineSchemaReader.ObjectTypes.TryGetValue(typeName, out ObjectType t) && t.BaseDataDefinition != null
                ? GetClassDisplayExpression(t.BaseDataDefinition.Name)
                : null;

        public SchemaValidationResult ValidateCondition(string className, string condition) =>
            Validate(() => SqlDb.Query(Asql.Select(className, "COUNT(1) AS Cnt", condition, null, 0, false, 0), null));

        /// <summary>Runs the column list; when it runs, describes each column ("expr AS alias") by the attribute its expression ends on (a chain A.B of attributes).</summary>
        public SchemaValidationResult ValidateColumns(string className, string columns)
        {
            SchemaValidationResult result = Validate(() => SqlDb.Query(Asql.Select(className, columns, null, null, 1, false, 0), null));
            if (result.IsValid && SPSDataEngineSchemaReader.ObjectClasses.TryGetValue(className, out ObjectClass cls))
                result.Columns = new talnerex.SPS.DataLayer.Query.ColumnExpressionParser().ParseAndAddSchemaInfo(cls.ID, columns)
                    .Select(e => ToResultColumn(e.Expression, e)).ToArray();
            return result;
        }

        private static SchemaValidationResultColumn ToResultColumn(string expression, talnerex.SPS.DataLayer.Query.BaseExpression e)
        {
            ObjectAttribute a = (e as talnerex.SPS.DataLayer.Query.Expressions.BaseExpressionWithChilds)?.AttributeExpressionChainEnd?.ObjectAttribute;
            ColumnType type = a == null ? ColumnType.String : a.IsRelation ? ColumnType.Reference : ToColumnType(a.Type);
            return new SchemaValidationResultColumn
            {
                Name = e.DataSetColumnName ?? expression,
                AttributeName = a?.Name,
                ClassName = a?.Class?.Name,
                ValueType = type,
                DataType = a != null && a.IsRelation ? QueryAttributeType.RelationAttribute
                    : type == ColumnType.Int ? QueryAttributeType.Integer : type == ColumnType.Double || type == ColumnType.Decimal ? QueryAttributeType.Decimal
                    : type == ColumnType.Date ? QueryAttributeType.DateTime : type == ColumnType.Boolean ? QueryAttributeType.Boolean
                    : type == ColumnType.ObjectId ? QueryAttributeType.ID : type == ColumnType.LongText ? QueryAttributeType.Text : QueryAttributeType.String,
                RelationClass = a?.RelationOtherSide,
                RelationDisplayStringExpr = a?.RelationOtherSide != null && a.RelationOtherSide.MetaInfo.TryGetValue("DisplayExpression", out string display) ? display : null,
            };
        }

        public IConfigurationItem GetConfigurationItemByName(string typeName) =>
            typeName != null && SPSDataEngineSchemaReader.ObjectTypes.TryGetValue(typeName, out ObjectType t) ? t : null;

        public IDataDefinition GetDataDefinitionByName(string className) =>
            className != null && SPSDataEngineSchemaReader.ObjectClasses.TryGetValue(className, out ObjectClass c) ? c : null;

        public IConfigurationItem GetConfigurationItemById(Guid typeId) => GetConfigurationItemById(typeId.ToString());

        public IConfigurationItem GetConfigurationItemById(string typeId) =>
            typeId == null ? null
            : Guid.TryParse(typeId, out Guid id) ? (SPSDataEngineSchemaReader.ObjectTypes.TryGetValue(id, out ObjectType byId) ? byId : null)
            : GetConfigurationItemByName(typeId);

        public ObjectClassSchema[] GetAllClasses() => SPSDataEngineSchemaReader.ObjectClasses.Select(c => new ObjectClassSchema
        {
            Id = c.ID, Name = c.Name, InternalName = c.Name, DisplayName = c.CurrentCultureDisplayName, Title = c.CurrentCultureDisplayName,
            SchemaType = SchemaType.Class, ClassType = ToClassType(c),
        }).ToArray();

        public ObjectClassSchema GetClass(string className) =>
            className != null && SPSDataEngineSchemaReader.ObjectClasses.TryGetValue(className, out ObjectClass c) ? ToSchema(c) : null;

        public ObjectClassSchema GetClassById(Guid classId) =>
            SPSDataEngineSchemaReader.ObjectClasses.TryGetValue(classId, out ObjectClass c) ? ToSchema(c) : null;

        public Guid GetClassIdByAttributeId(Guid attributeId) =>
            SPSDataEngineSchemaReader.ObjectClasses.FirstOrDefault(c => c.AttributeTable.Any(a => AttributeId(a) == attributeId))?.ID ?? Guid.Empty;

        public RelationSchema GetRelation(Guid relationId)
        {
            var attribute = FindAttribute(relationId);
            return attribute != null && attribute.IsRelation ? ToRelation(attribute) : null;
        }

        public IRelation GetRelationById(Guid relationId)
        {
            var attribute = FindAttribute(relationId);
            return attribute != null && attribute.IsRelation ? attribute.ImplementedRelation : null;
        }

        public IDataDefinition GetDataDefinitionById(Guid classId) =>
            SPSDataEngineSchemaReader.ObjectClasses.TryGetValue(classId, out ObjectClass c) ? c : null;

        public ObjectClass GetClassByName(string className) =>
            className != null && SPSDataEngineSchemaReader.ObjectClasses.TryGetValue(className, out ObjectClass c) ? c : null;

        public ObjectType GetSpsTypeByName(string typeName) =>
            typeName != null && SPSDataEngineSchemaReader.ObjectTypes.TryGetValue(typeName, out ObjectType t) ? t : null;

        public DataObjectInfo GetEntityStructure(string typeName)
        {
            if (typeName == null || !SPSDataEngineSchemaReader.ObjectTypes.TryGetValue(typeName, out ObjectType type)) return null;
            return new DataObjectInfo
            {
                Name = type.Name,
                Title = type.CurrentCultureDisplayName,
                Columns = type.BaseDataDefinition == null ? new ColumnInfo[0] : Columns(type.BaseDataDefinition),
                Tables = type.RelatedClasses.Select(ToTable).ToArray(),
            };
        }

        public TableInfo GetClassStucture(string className) =>
            className != null && SPSDataEngineSchemaReader.ObjectClasses.TryGetValue(className, out ObjectClass c) ? ToTable(c) : null;

        public string GetEntityTitle(Guid typeId) =>
            SPSDataEngineSchemaReader.ObjectTypes.TryGetValue(typeId, out ObjectType t) ? t.CurrentCultureDisplayName : null;

        public ColumnInfo GetEntityAttribute(string className, string attributeName) =>
            className != null && attributeName != null && SPSDataEngineSchemaReader.ObjectClasses.TryGetValue(className, out ObjectClass c)
            && c.AttributeTable.TryGetValue(attributeName, out ObjectAttribute a) ? ToColumn(a) : null;

        public string GetAttributeDisplayName(Guid attributeId, System.Globalization.CultureInfo culture) => FindAttribute(attributeId)?.DisplayName;

        public ObjectReferenceExpression GetObjectReferenceExpression(string className, string relationName)
        {
            if (className == null || relationName == null || !SPSDataEngineSchemaReader.ObjectClasses.TryGetValue(className, out ObjectClass c)
                || !c.AttributeTable.TryGetValue(relationName, out ObjectAttribute a) || !a.IsRelation)
                throw new ArgumentException("The class '" + className + "' has no relation '" + relationName + "'.");
            return new ObjectReferenceExpression { EntityClassName = a.TargetClassName, Expression = className + "." + a.Name };
        }

        public string GetEntityDisplayNameExpression(string className, string[] typeNames) =>
            GetClassDisplayExpression(className) ?? (typeNames != null && typeNames.Length > 0 ? GetTypeDisplayExpression(typeNames[0]) : null);

        public string GetEntityNameExpression(string className, string[] typeNames) =>
            GetEntityDisplayNameExpression(className, typeNames) ?? (ClassHasAttribute(className, "Name") ? "Name" : null);

        public string GetReferenceFilter(string entityTypes, string className, string referenceTo, string expression) => null;

        private static Guid AttributeId(ObjectAttribute a) =>
            a.ID != Guid.Empty ? a.ID : SPSDataEngineSchemaReader.NameToId(a.Class?.Name + "." + a.Name);

        private static ObjectAttribute FindAttribute(Guid attributeId) =>
            SPSDataEngineSchemaReader.ObjectClasses.SelectMany(c => c.AttributeTable).FirstOrDefault(a => AttributeId(a) == attributeId);

        private static SchemaObjectInfo Info(ObjectClass c) =>
            c == null ? null : new SchemaObjectInfo { Id = c.ID, InternalName = c.Name, DisplayName = c.CurrentCultureDisplayName, SchemaType = SchemaType.Class };

        private static SchemaObjectInfo Info(ObjectAttribute a) =>
            a == null ? null : new SchemaObjectInfo { Id = AttributeId(a), InternalName = a.Name, DisplayName = a.DisplayName, SchemaType = SchemaType.Attribute };

        private static ObjectClassSchema ToSchema(ObjectClass c)
        {
            var schema = new ObjectClassSchema
            {
                Id = c.ID, Name = c.Name, InternalName = c.Name, DisplayName = c.CurrentCultureDisplayName, Title = c.CurrentCultureDisplayName,
                DisplayExpression = c.MetaInfo.TryGetValue("DisplayExpression", out string dex) ? dex : null,
                SchemaType = SchemaType.Class,
                ClassType = ToClassType(c),
                UsedInTypes = c.UsedInTypes.Select(t => t.Name).ToArray(),
            };
            foreach (var a in c.AttributeTable)
            {
                if (a.IsRelation) schema.Relations.Add(ToRelation(a));
                else schema.Attributes.Add(new AttributeSchema
                {
                    Id = AttributeId(a), Name = a.Name, InternalName = a.Name, DisplayName = a.DisplayName, Title = a.DisplayName, SchemaType = SchemaType.Attribute,
                    Datatype = ToDataType(a.Type), Length = a.AttributeLength, Precision = a.Precision, Scale = a.Scale,
                    AllowNull = a.AllowNull == AttributeAllowNull.Yes,
                    ContainsHtml = a.MetaInfo.TryGetValue("ContainsHtml", out string html) && string.Equals(html, "True", StringComparison.OrdinalIgnoreCase),
                });
            }
            return schema;
        }

        private static ClassType ToClassType(ObjectClass c) =>
            c.ClassType == ObjectClassType.PickupTable || c.ClassType == ObjectClassType.Pickup || c.ClassType == ObjectClassType.PickUp ? ClassType.Pickup : ClassType.Class;

        private static RelationSchema ToRelation(ObjectAttribute a)
        {
            var target = a.RelationOtherSide;
            var targetColumn = a.RelationAttributeOtherSide;
            return new RelationSchema
            {
                Id = AttributeId(a), Name = a.Name, InternalName = a.Class?.Name + "." + a.Name, DisplayName = a.DisplayName, SchemaType = SchemaType.Relation,
                TargetClass = a.TargetClassName,
                Cardinality = a.RelationTable != null ? Cardinality.ManyToMany : Cardinality.ZeroToOne,
                ClassLeft = Info(a.Class), ClassRight = Info(target),
                AttributeLeft = Info(a), AttributeRight = Info(targetColumn),
                DbNxMTableName = a.RelationTable,
                AttributeNameLeft = a.Name, AttributeNameRight = targetColumn?.Name ?? a.TargetColumn ?? "ID",
                DisplayNameLeft = a.DisplayName, DisplayNameRight = targetColumn?.DisplayName,
            };
        }

        private static TableInfo ToTable(ObjectClass c) => new TableInfo
        {
            Name = c.Name,
            Title = c.CurrentCultureDisplayName,
            IsArray = c.IsUsedMultipleInAnyType,
            Columns = Columns(c),
        };

        private static ColumnInfo[] Columns(ObjectClass c) => c.AttributeTable.Select(ToColumn).ToArray();

        private static ColumnInfo ToColumn(ObjectAttribute a)
        {
            var column = a.IsRelation
                ? new ReferenceColumn
                {
                    ReferenceTo = a.TargetClassName, SchemaClassName = a.Class?.Name, ReferenceAttributeName = a.TargetColumn ?? "ID",
                    IsManyToMany = a.RelationTable != null, MmTableName = a.RelationTable, IsOneToOne = a.RelationTable == null,
                    RelationType = a.RelationTable != null ? Cardinality.ManyToMany : Cardinality.ZeroToOne,
                }
                : new ColumnInfo();
            column.Id = AttributeId(a);
            column.Key = a.Name;
            column.Name = a.Name;
            column.Title = a.DisplayName;
            column.Type = a.IsRelation ? ColumnType.Reference : ToColumnType(a.Type);
            column.Required = a.AllowNull == AttributeAllowNull.No;
            column.MaxLength = a.AttributeLength > 0 ? a.AttributeLength : (int?)null;
            column.BelongsToSchemaObjectClass = a.Class?.ID ?? Guid.Empty;
            return column;
        }

        private static ColumnType ToColumnType(AttributeType type)
        {
            switch (type)
            {
                case AttributeType.Integer: case AttributeType.LongInteger: return ColumnType.Int;
                case AttributeType.Float: case AttributeType.Double: return ColumnType.Double;
                case AttributeType.Decimal: case AttributeType.Currency: return ColumnType.Decimal;
                case AttributeType.Date: case AttributeType.DateTime: case AttributeType.Time: return ColumnType.Date;
                case AttributeType.Boolean: case AttributeType.Bit: return ColumnType.Boolean;
                case AttributeType.Guid: case AttributeType.ID: case AttributeType.ExpressionGuid: return ColumnType.ObjectId;
                case AttributeType.Text: case AttributeType.Memo: return ColumnType.LongText;
                case AttributeType.Blob: case AttributeType.VarBinary: case AttributeType.VariableBinary: return ColumnType.Blob;
                default: return ColumnType.String;
            }
        }

        private static DataType ToDataType(AttributeType type)
        {
            switch (type)
            {
                case AttributeType.Integer: return DataType.Signed32;
                case AttributeType.LongInteger: return DataType.Long;
                case AttributeType.Float: case AttributeType.Double: return DataType.Double;
                case AttributeType.Decimal: case AttributeType.Currency: return DataType.Currency;
                case AttributeType.Date: case AttributeType.DateTime: case AttributeType.Time: return DataType.Time;
                case AttributeType.Boolean: case AttributeType.Bit: return DataType.Bool;
                case AttributeType.Guid: case AttributeType.ID: case AttributeType.ExpressionGuid: return DataType.Guid;
                case AttributeType.Text: case AttributeType.Memo: return DataType.Clob;
                case AttributeType.Blob: case AttributeType.VarBinary: case AttributeType.VariableBinary: return DataType.Blob;
                case AttributeType.Unknown: return DataType.Unknown;
                default: return DataType.Unicode;
            }
        }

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
