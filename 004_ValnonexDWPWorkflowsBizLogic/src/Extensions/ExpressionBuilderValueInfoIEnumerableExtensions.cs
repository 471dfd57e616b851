/*
 * Flattens expression-builder value trees into the dynamic values they reference and turns those
 * into InternalReferenceDescriptor arrays. GetDynamicValues keeps reference values and recurses
 * into the raw values of function parameters. GatherReferences then makes one descriptor per
 * non-function value, descends into functions, and flags everything found inside a function as a
 * function parameter.
 */
using System.Collections.Generic;
using System.Linq;
using Valnonex.DWP.Workflows.Contracts.Editors;
using Valnonex.DWP.Workflows.Contracts.NewDocument;

namespace Valnonex.DWP.Workflows.BizLogic.Extensions
{
    public static class ExpressionBuilderValueInfoIEnumerableExtensions
    {
        public static IEnumerable<ExpressionBuilderValue> GetDynamicValues(this IEnumerable<ExpressionBuilderValueInfo> values)
        {
            return values.SelectMany<ExpressionBuilderValueInfo, ExpressionBuilderValue>(i =>
            {
                switch (i.NodeType)
                {
                    // A reference node contributes its own value as it is, even when that value
                    // carries a Function; GatherReferences handles that case later.
                    case NodeValueType.ReferenceValue:
                        return new[] {i.Value};
                    // A function node contributes nothing itself, only the dynamic values found
                    // recursively in its parameters' raw values.
                    case NodeValueType.FunctionValue:
                        var allValue = new List<ExpressionBuilderValue>();
                        allValue.AddRange(i.Value.Function.Parameters.SelectMany(p => p.RawValue.GetDynamicValues()));
                        return allValue;
                    // Every other node type yields no values.
                    default:
                        return new ExpressionBuilderValue[0];
                }
            });
        }

        /// <summary>
        /// targetConfiguration reaches only the descriptors for top-level values; values found
        /// inside functions are gathered with null.
        /// </summary>
        public static InternalReferenceDescriptor[] ToReferenceDescriptors(this IEnumerable<ExpressionBuilderValueInfo> values, ObjectEditorConfiguration targetConfiguration = null)
        {
            return values
                .GetDynamicValues()
                .SelectMany(v => GatherReferences(v, targetConfiguration))
                .ToArray();
        }

        private static InternalReferenceDescriptor[] GatherReferences(ExpressionBuilderValue value, ObjectEditorConfiguration targetConfiguration)
        {
            if (value.Function == null)
            {
                return new[]
                {
                    new InternalReferenceDescriptor(value, targetConfiguration)
                };
            }

            // Parameter raw values are flattened, reduced to dynamic values, and recursed into
            // with no target configuration.
            var descriptors = value.Function.Parameters
                .SelectMany(p => p.RawValue)
                .GetDynamicValues()
                .SelectMany(v => GatherReferences(v, null))
                .ToArray();

            // Every returned descriptor is flagged, including those gathered from deeper nested
            // functions.
            foreach (var descriptor in descriptors)
            {
                descriptor.IsFunctionParameter = true;
            }

            return descriptors;
        }
    }
}
