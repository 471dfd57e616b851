/*
 * Turns an expression value into a date transformation for DateTime properties. A static
 * expression's text is parsed into a DateTime, a non-static one yields a transformation with no
 * value, and any other value kind yields null. Only the non-generic Transform does this; the typed
 * overload throws NotSupportedException.
 */
using System;
using Valnonex.DWP.Workflows.Contracts;
using Valnonex.DWP.Workflows.Contracts.Transformation;
using Valnonex.DWP.Workflows.Contracts.Transformation.Placeholders;
using Valnonex.DWP.Workflows.Contracts.Transformation.ValueTypes;
using Valnonex.DWP.Workflows.Contracts.Xaml.Transformation;

namespace Valnonex.DWP.Workflows.BizLogic.ValueTransformation.Transformers.Custom
{
    public class DateValueTransformer : IValueTransformer<DateTime>
    {
        public Type TypeToTransform => typeof(DateTime);
        public Type ValueType => null;

        public ArgumentPlaceholder Argument => null;

        protected TransformationContext Context { get; private set; }

        public IValueTransformer InitContext(TransformationContext context)
        {
            Context = context;
            return this;
        }

        public DateTime Transform(IValueType valueType, ActivityPropertyInfo propertyInfo, string actionId = null) => throw new NotSupportedException();

        IValueTransformation IValueTransformer.Transform(IValueType valueType, ActivityPropertyInfo propertyInfo, string actionId)
        {
            // Value kinds other than expressions are not handled here, so callers get null rather
            // than a transformation.
            if (!(valueType is ExpressionValueType expression))
            {
                return null;
            }

            return expression.IsStaticValue
                ? new ValueTransformation(DateTime.Parse(expression.Expression))
                : new ValueTransformation(null);
        }
    }
}
