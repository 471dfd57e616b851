/*
 * Routes object-reference properties to the transformer that matches the incoming value kind. An
 * expression value only records its first variable as Argument and produces an empty
 * transformation. A dynamic-variable value also records Argument, then goes through the same
 * lookup as every other kind. That lookup scans all registered transformers targeting
 * ObjectReference and hands the first exact ValueType match this Context, which then does the
 * work.
 */
using System;
using System.Linq;
using Valnonex.DWP.Workflows.Contracts;
using Valnonex.DWP.Workflows.Contracts.Transformation;
using Valnonex.DWP.Workflows.Contracts.Transformation.Placeholders;
using Valnonex.DWP.Workflows.Contracts.Transformation.ValueTypes;
using Valnonex.DWP.Workflows.Contracts.Xaml.Transformation;
using Valnonex.Common;
using Valnonex.Hosting.Contracts;
using Valnonex.Workflows.Activities.Common.Data;

namespace Valnonex.DWP.Workflows.BizLogic.ValueTransformation.Transformers.Reference
{
    public class ObjectReferenceTransformer : IValueTransformer<ObjectReference>
    {
        private readonly IDependencyResolver _dependencyResolver;

        public ObjectReferenceTransformer(IDependencyResolver dependencyResolver)
        {
            _dependencyResolver = dependencyResolver;
        }

        public Type TypeToTransform => typeof(ObjectReference);

        public Type ValueType => typeof(ExpressionValueType);

        /// <summary>
        /// Set as a side effect of the non-generic Transform. It is null when the value has no
        /// variables, and it is left unchanged for other value kinds.
        /// </summary>
        public ArgumentPlaceholder Argument { get; private set; }

        protected TransformationContext Context { get; private set; }

        public IValueTransformer InitContext(TransformationContext context)
        {
            Context = context;
            return this;
        }

        public ObjectReference Transform(IValueType valueType, ActivityPropertyInfo propertyInfo, string actionId = null) => throw new NotSupportedException();

        IValueTransformation IValueTransformer.Transform(IValueType valueType, ActivityPropertyInfo propertyInfo, string actionId)
        {
            switch (valueType)
            {
                case ExpressionValueType expression:
                    Argument = expression.GetVariables().FirstOrDefault()?.ToArgument();
                    return new ValueTransformation(null);
                case DynamicVariableValueType expression:
                    Argument = expression.GetVariables().FirstOrDefault()?.ToArgument();
                    break;
            }

            var resolve = _dependencyResolver.GetAll<IValueTransformer>().Where(t => typeof(ObjectReference).IsAssignableFrom(t.TypeToTransform));
            // The match compares exact runtime types, so a subclass of a registered value type is
            // not matched. A null valueType only matches a candidate whose ValueType is null; with
            // no match, the exception below is thrown.
            var transformer = resolve.FirstOrDefault(t => t.ValueType == valueType?.GetType());

            if (transformer == null)
            {
                throw new PandoraException("No transformer found for value type '" + valueType?.GetType().FullName + "' to target type '" + typeof(ObjectReference).FullName + "'.");
            }

            // The delegate reads Context during Transform, so it must be initialised before the
            // call.
            transformer.InitContext(Context);
            return transformer.Transform(valueType, propertyInfo, actionId);
        }
    }
}
