using System;
using System.Collections.Generic;
using Valnonex.DWP.Workflows.Contracts.DataContracts.Actions;
using Valnonex.DWP.Workflows.Contracts.Schema.Asql;
using Valnonex.DWP.Workflows.Contracts.Transformation.ValueTypes;

namespace Valnonex.DWP.Workflows.Contracts.Schema.Asql
{
    /// <summary>An ASQL column expression with its display text and result type.</summary>
    public interface IAsqlExpression
    {
        string Value { get; }
        string DisplayValue { get; }
        Type Type { get; }
    }
}

namespace Valnonex.DWP.Workflows.Contracts.Schema
{
    /// <summary>Builds ASQL expressions that follow schema relations from an entity.</summary>
    public interface ISchemaExpressionService
    {
        IAsqlExpression GetExpression(ref string entity, IList<Guid> relationIds, bool isCommonEditor = false, ParameterDataType parameterDataType = ParameterDataType.String, string targetClassName = null);
        string GetValidExpression(ref string entityName, string targetName, DynamicObjectValueType valueType, bool isCommonEditor);
        bool ValidateExpression(string entityName, string expression, string targetName, string displayValue, out IList<string> validationResults);
    }
}

namespace Valnonex.DWP.Workflows.Contracts.Schema
{
    using Valnonex.Persistence.Contracts;

    public enum SchemaItemType
    {
        ConfigurationItem = 0,
        DataDefinition = 1,
        SchemaConfigurationItem = ConfigurationItem,
        SchemaDataDefinition = DataDefinition
    }

    /// <summary>An attribute of a class as the designer shows it.</summary>
    public class SchemaAttribute
    {
        public Guid Id { get; set; }
        public string Name { get; set; }
        public string DisplayName { get; set; }
        public int Type { get; set; }
        public int? RelationType { get; set; }
        public string DataDefinition { get; set; }
        public string DataDefinitionDisplayName { get; set; }
    }

    /// <summary>A class (data definition) with its attributes.</summary>
    public class SchemaDataDefinition
    {
        public Guid Id { get; set; }
        public string Name { get; set; }
        public string DisplayName { get; set; }
        public int? Cardinality { get; set; }
        public int ClassType { get; set; }
        public SchemaAttribute[] Attributes { get; set; } = Array.Empty<SchemaAttribute>();
    }

    /// <summary>A type (configuration item) with its main and related classes.</summary>
    public class SchemaConfigurationItem
    {
        public string Name { get; set; }
        public string DisplayName { get; set; }
        public string MainClassName { get; set; }
        public SchemaDataDefinition[] RelatedClasses { get; set; } = Array.Empty<SchemaDataDefinition>();
    }

    /// <summary>A type or a class in one list.</summary>
    public class SchemaItem
    {
        public SchemaItem()
        {
        }

        public SchemaItem(SchemaConfigurationItem item)
        {
            Name = item.Name;
            DisplayName = item.DisplayName;
        }

        public SchemaItem(SchemaDataDefinition item)
        {
            Id = item.Id;
            Name = item.Name;
            DisplayName = item.DisplayName;
        }

        public Guid Id { get; set; }
        public string Name { get; set; }
        public string DisplayName { get; set; }
        public SchemaItemType Type { get; set; }
    }

    public class SchemaRelation
    {
        public Guid Id { get; set; }
        public string Name { get; set; }
        public string RelationTargetClass { get; set; }
    }

    /// <summary>Which attributes of a class to list: those fitting a target data type (ParameterDataType value) and class.</summary>
    public class SchemaAttributeRequest
    {
        public int? TargetType { get; set; }
        public string TargetClass { get; set; }
    }

    /// <summary>Schema browsing for the designer.</summary>
    public interface ISchemaAttributeService
    {
        SchemaConfigurationItem[] GetTypes();
        SchemaDataDefinition[] GetClasses();
        SchemaObject GetSchemaObjectOrDefault(Guid objectId);
        SchemaRelation GetRelation(Guid relationId);
        SchemaDataDefinition[] GetClassAttributes(string baseClass, SchemaAttributeRequest schemaRequest);
        SchemaItem[] GetItems();
    }
}

namespace Valnonex.DWP.Workflows.Contracts.Transformation.ValueTypes.Conditional.Function.ExpressionValueMember
{
    using Newtonsoft.Json.Linq;

    /// <summary>A static value that names an object: its id and entity.</summary>
    public class StaticEntityReference
    {
        public string Id { get; set; }
        public string EntityName { get; set; }
        public string DisplayString { get; set; }
    }
}

namespace Valnonex.DWP.Workflows.Contracts.Extensions
{
    using Newtonsoft.Json.Linq;
    using Valnonex.DWP.Workflows.Contracts.Transformation.ValueTypes.Conditional.Function.ExpressionValueMember;

    public static class StaticEntityReferenceExtensions
    {
        /// <summary>The value as an entity reference when it is a JSON object with an Id; else null.</summary>
        public static StaticEntityReference ToStaticExpressionMemberEntityRefence(this object value)
        {
            var token = value as JObject;
            if (token == null && value is string text && text.TrimStart().StartsWith("{"))
            {
                try { token = JObject.Parse(text); } catch (Newtonsoft.Json.JsonException) { }
            }
            return token?["Id"] == null ? null : token.ToObject<StaticEntityReference>();
        }
    }

}

namespace Valnonex.DWP.Workflows.Contracts.Schema.Asql
{
    /// <summary>An ASQL expression built from a relation path.</summary>
    public class CommonAsqlExpression : IAsqlExpression
    {
        public CommonAsqlExpression(string value, string displayValue, Type resultType)
        {
            Value = value;
            DisplayValue = displayValue;
            Type = resultType;
        }

        public string Value { get; }
        public string DisplayValue { get; }
        public Type Type { get; }
    }
}
