/*
 * Maps a stored integer onto the enum type of the target property and returns a transformation
 * holding the boxed enum value.
 */
using System;
using Valnonex.DWP.Workflows.Contracts;
using Valnonex.DWP.Workflows.Contracts.Editors;
using Valnonex.DWP.Workflows.Contracts.Transformation;
using Valnonex.DWP.Workflows.Contracts.Transformation.Placeholders;
using Valnonex.DWP.Workflows.Contracts.Transformation.ValueTypes;
using Valnonex.DWP.Workflows.Contracts.Xaml.Transformation;
using Valnonex.Common;
using Valnonex.Common.Json;

namespace Valnonex.DWP.Workflows.BizLogic.ValueTransformation.Transformers.Custom
{
    public class EnumTransformer : IValueTransformer
    {
        public Type TypeToTransform => typeof(Enum);
        public Type ValueType => null;
        public ArgumentPlaceholder Argument => null;
        
        protected TransformationContext Context { get; private set; }

        public IValueTransformer InitContext(TransformationContext context)
        {
            Context = context;
            return this;
        }

        public IValueTransformation Transform(IValueType valueType, ActivityPropertyInfo propertyInfo, string actionId = null)
        {
            // Stays 0 unless the value is a static object, so other value kinds map to underlying
            // value 0.
            int mappedEnumValue = 0;
            if (valueType is StaticObjectValueType staticObjectValueType)
            {
                mappedEnumValue = staticObjectValueType.Value.ParseInt();
            }

            Type enumType = propertyInfo.PropertyInfo.PropertyType;
            // Enum.ToObject does not require a defined member: a stored 7 on an enum with members
            // 0 to 2 still yields 7. It throws if the property type is not an enum.
            object mappedEnum = Enum.ToObject(enumType, mappedEnumValue);

            return new ValueTransformation(mappedEnum);
        }
    }


}
