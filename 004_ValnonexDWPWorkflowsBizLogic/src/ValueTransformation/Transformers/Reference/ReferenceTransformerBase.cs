/*
 * Shared base for reference transformers. It advertises the value type V it accepts, parses the
 * property's editor configuration JSON into E, and passes both to the subclass hook.
 */
using System;
using Valnonex.DWP.Workflows.Contracts;
using Valnonex.DWP.Workflows.Contracts.Editors;
using Valnonex.DWP.Workflows.Contracts.Transformation.ValueTypes;
using Valnonex.DWP.Workflows.Contracts.Xaml.Transformation;
using Valnonex.Common.Json;
using Valnonex.Workflows.Activities.Common.Data;

namespace Valnonex.DWP.Workflows.BizLogic.ValueTransformation.Transformers.Reference
{
    public abstract class ReferenceTransformerBase<T, V, E> : AbstractValueTransformer<T>
    where V : class, IValueType
    where T : ObjectReference
    where E : class, IFlowActionSchemaEditorConfiguration, new()
    {
        public override Type ValueType => typeof(V);

        /// <summary>
        /// The as cast yields null when the value is not a V, so TransformToObjectReference
        /// receives null in that case.
        /// </summary>
        public override T Transform(IValueType valueType, ActivityPropertyInfo propertyInfo, string actionId = null) =>
            TransformToObjectReference(valueType as V, propertyInfo, propertyInfo.EditorConfig.FromJson<E>(), actionId);

        protected abstract T TransformToObjectReference(V valueType, ActivityPropertyInfo propertyInfo, E editorConfiguration, string actionId);
    }
}
