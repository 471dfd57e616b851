// Stand-in for the application platform (workflow activity runtime).
using System;
using System.Collections.Generic;
using System.Linq;
using Valnonex.Contracts.Platform.Schema.DataContracts;
namespace Valnonex.Workflows.Activities.Common.Data
{
    /// <summary>The data types workflow values can take, and how schema attribute types map to them.</summary>
    public class DataTypeManager
    {
        public static DataTypeManager Instance { get; } = new DataTypeManager();

        private DataTypeManager()
        {
            DataTypeDescriptors = new List<DataTypeDescriptor>
            {
                new DataTypeDescriptor(typeof(string), "Text", AttributeType.String, AttributeType.Text, AttributeType.VarChar, AttributeType.BigVarChar, AttributeType.Memo, AttributeType.Choice),
                new DataTypeDescriptor(typeof(int), "Integer", AttributeType.Integer, AttributeType.Int, AttributeType.Enum),
                new DataTypeDescriptor(typeof(long), "Long integer", AttributeType.LongInteger, AttributeType.Long),
                new DataTypeDescriptor(typeof(decimal), "Decimal", AttributeType.Decimal, AttributeType.Amount, AttributeType.Currency),
                new DataTypeDescriptor(typeof(double), "Double", AttributeType.Double, AttributeType.Float),
                new DataTypeDescriptor(typeof(bool), "Boolean", AttributeType.Boolean, AttributeType.Bool),
                new DataTypeDescriptor(typeof(DateTime), "Date and time", AttributeType.DateTime, AttributeType.Date, AttributeType.Time),
                new DataTypeDescriptor(typeof(Guid), "Identifier", AttributeType.ID, AttributeType.Id, AttributeType.Guid),
            };
        }

        public IList<DataTypeDescriptor> DataTypeDescriptors { get; }

        /// <summary>The descriptor for an attribute type, or null when workflows cannot hold it.</summary>
        public DataTypeDescriptor Find(AttributeType attributeType)
        {
            return DataTypeDescriptors.FirstOrDefault(d => d.AttributeTypes.Contains(attributeType));
        }

        public Type GetGeneralType(AttributeType attributeType) => Find(attributeType)?.GeneralType;

        /// <summary>A query column's type: an attribute type of the same name, else text.</summary>
        public Type GetGeneralType(QueryAttributeType queryAttributeType)
        {
            if (queryAttributeType == QueryAttributeType.DataDefinitionAttribute || queryAttributeType == QueryAttributeType.RelationAttribute)
                return typeof(Guid);
            return Enum.TryParse(queryAttributeType.ToString(), out AttributeType attributeType) ? GetGeneralType(attributeType) : typeof(string);
        }

        public bool CheckSupportedAttributeType(AttributeType attributeType) => Find(attributeType) != null;

        /// <summary>A type's name as shown to authors: the descriptor's name, else the C# form, e.g. "List<String>".</summary>
        public static string GetFormattedTypeName(Type type)
        {
            if (type == null)
                return string.Empty;
            var descriptor = Instance.DataTypeDescriptors.FirstOrDefault(d => d.BaseType == type);
            if (descriptor != null)
                return descriptor.DisplayName;
            if (!type.IsGenericType)
                return type.Name;
            var name = type.Name.Substring(0, type.Name.IndexOf('`'));
            return name + "<" + string.Join(", ", type.GetGenericArguments().Select(GetFormattedTypeName)) + ">";
        }
    }

    public class DataTypeDescriptor
    {
        public DataTypeDescriptor(Type generalType, string displayName, params AttributeType[] attributeTypes)
        {
            GeneralType = generalType;
            BaseType = generalType;
            DisplayName = displayName;
            AttributeTypes = attributeTypes;
        }

        public Type GeneralType { get; }
        public Type BaseType { get; }
        public string DisplayName { get; }
        public AttributeType[] AttributeTypes { get; }
    }
}
