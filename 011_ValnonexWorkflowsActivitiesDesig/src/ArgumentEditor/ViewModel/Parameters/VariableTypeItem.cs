/*
 * Pairs a System.Type with a display name used in type choices and converts implicitly both ways.
 * Converting from a Type uses the display name of the first DataTypeManager descriptor with that
 * base type, falling back to the type's short Name. Null converts to null in both directions.
 */
using System;
using System.Linq;
using Valnonex.Workflows.Activities.Common.Data;

namespace Valnonex.Workflows.Activities.Design.ArgumentEditor.ViewModel.Parameters
{
    public class VariableTypeItem
    {
        public VariableTypeItem()
        {
        }

        public VariableTypeItem(Type variableValueType, string displayName)
        {
            VariableValueType = variableValueType;
            DisplayName = displayName;
        }
        
        public Type VariableValueType { get; set; }

        public string DisplayName { get; set; }

        public static implicit operator Type(VariableTypeItem type)
        {
            return type?.VariableValueType;
        }

        public static implicit operator VariableTypeItem(Type type)
        {
            if (type == null)
            {
                return null;
            }

            // Each conversion builds a new instance, so two conversions of the same type give
            // distinct objects.
            var dataTypeDescriptor =
                DataTypeManager.Instance.DataTypeDescriptors.FirstOrDefault(a => a.BaseType == type);

            if (dataTypeDescriptor != null)
            {
                return new VariableTypeItem(type, dataTypeDescriptor.DisplayName);

            }

            return new VariableTypeItem(type, type.Name);
        }
    }
}
