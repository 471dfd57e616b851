/*
 * Gathers references to dynamic values from flow action parameters and turns them into document
 * variables with schema path expressions. GetReferences picks a collector by parameter kind, and
 * each collector flattens its values into InternalReferenceDescriptor arrays.
 * EnrichActionReferences then works through each reference in a fixed order: it resolves item
 * GUIDs to schema elements, composes the variable name and expression, appends an ending for
 * relation or catalog targets, and registers the variable. This order matters because
 * GetVariableNameAndExpression reads the resolved schema elements, and InferSpecialEnding extends
 * the name and expression built just before it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Valnonex.DWP.Workflows.BizLogic.Extensions;
using Valnonex.DWP.Workflows.Contracts;
using Valnonex.DWP.Workflows.Contracts.DataContracts.Actions;
using Valnonex.DWP.Workflows.Contracts.Editors;
using Valnonex.DWP.Workflows.Contracts.NewDocument;
using Valnonex.DWP.Workflows.Contracts.NewDocument.Parameters;
using Valnonex.DWP.Workflows.Contracts.Schema;
using Valnonex.Persistence.Contracts;

namespace Valnonex.DWP.Workflows.BizLogic.NewTransformation;

internal class ReferenceService : IReferenceService
{
    private ISchemaService schemaService;
    private ISchemaAttributeService schemaAttributeService;
    private IWdDbHelper wdDbHelper;

    #region Constructor

    public ReferenceService(ISchemaService schemaService, ISchemaAttributeService schemaAttributeService, IWdDbHelper wdDbHelper)
    {
        this.schemaService = schemaService;
        this.schemaAttributeService = schemaAttributeService;
        this.wdDbHelper = wdDbHelper;
    }

    #endregion

    #region Public Methods

    public InternalReferenceDescriptor[] GetReferences(FlowItemParameter parameter)
    {
        // The builder arm with a non-empty Dto must come before the plain builder arm, since both
        // match the same type. Output parameters carry no references. Any other parameter kind
        // throws.
        return parameter switch
        {
            FlowItemParameterExpression singleParameter => GetExpressionReferences(singleParameter),
            FlowItemParameterExpressionBuilder { Dto.Count: > 0 } multiParameter => GetDtoReferences(multiParameter),
            FlowItemParameterExpressionBuilder expr => GetExpressionBuilderReferences(expr, parameter.Descriptor?.EditorConfiguration),
            FlowItemParameterCondition conditionParameter => GetConditionReferences(conditionParameter),
            FlowItemParameterParameters parametersParameter => GetParametersReferences(parametersParameter),
            FlowItemOutputParameter => Array.Empty<InternalReferenceDescriptor>(),
            _ => throw new ArgumentOutOfRangeException()
        };
    }
    /// <summary>
    /// Expression parameters reuse the builder collector with no target configuration. Every result
    /// that is not a function parameter is then typed as List.
    /// </summary>
    private static InternalReferenceDescriptor[] GetExpressionReferences(FlowItemParameterExpression expression)
    {
        //Note: functions will have been migrated using legacy migrator. This will turn the parameter expression into an expression builder
        InternalReferenceDescriptor[] results = GetExpressionBuilderReferences(expression, null);

        foreach (var result in results.Where(r => !r.IsFunctionParameter))
        {
            result.ValueType = ParameterDataType.List;
        }

        return results;
    }

    private static InternalReferenceDescriptor[] GetDtoReferences(FlowItemParameterExpressionBuilder root)
    {
        var conditions = new List<FlowItemParameterCondition>();
        var result = new List<InternalReferenceDescriptor>();
        result.AddRange(GetAllExpressionBuilderValues(root).ToReferenceDescriptors());
        result.AddRange(conditions.SelectMany(c => GetConditionReferences(c, true)));
        return result.ToArray();

        IEnumerable<ExpressionBuilderValueInfo> GetAllExpressionBuilderValues(FlowItemParameterExpressionBuilder parameter)
        {
            foreach (var value in parameter.Values)
            {
                yield return value;
            }

            // Each Dto entry holds a collection of parameters, which is flattened here. A null Dto
            // yields null, and the fallbacks below then make both loops empty.
            var subParameters = parameter.Dto?.Values.SelectMany(x => x).ToArray();

            foreach (var innerValue in subParameters?.OfType<FlowItemParameterExpressionBuilder>().SelectMany(p => GetAllExpressionBuilderValues(p)) ?? Array.Empty<ExpressionBuilderValueInfo>())
            {
                yield return innerValue;
            }

            // This runs only after all nested builders have been yielded, so conditions found at
            // every depth are gathered.
            conditions.AddRange(subParameters?.OfType<FlowItemParameterCondition>() ?? Array.Empty<FlowItemParameterCondition>());
        }
    }

    private static InternalReferenceDescriptor[] GetParametersReferences(FlowItemParameterParameters parameters)
    {
        return parameters.Parameters.Values.SelectMany(v => v).ToReferenceDescriptors();
    }

    private static InternalReferenceDescriptor[] GetExpressionBuilderReferences(FlowItemParameterExpressionBuilder parameter, ObjectEditorConfiguration targetConfiguration)
    {
        return parameter.Values.ToReferenceDescriptors(targetConfiguration);
    }

    /// <summary>
    /// A null parameter or a null condition value yields an empty array instead of failing.
    /// </summary>
    private static InternalReferenceDescriptor[] GetConditionReferences(FlowItemParameterCondition parameter, bool onlyRightValues = false)
    {
        if (parameter?.Value == null)
        {
            return Array.Empty<InternalReferenceDescriptor>();
        }

        var values = CollectReferenceValues(parameter.Value, onlyRightValues).ToArray();
        return values.Select(v => new InternalReferenceDescriptor(v)).ToArray();
    }

    private static IEnumerable<ExpressionBuilderValue> CollectReferenceValues(ConditionItem item, bool onlyRightValues)
    {
        // With onlyRightValues the left operands are skipped. The recursion over Items applies the
        // same flag to every nested condition.
        var foundValues = (onlyRightValues ? Array.Empty<ExpressionBuilderValueInfo>() : item.Left).Concat(item.Right).GetDynamicValues();
        foundValues = foundValues.Concat(item.Items.SelectMany(i => CollectReferenceValues(i, onlyRightValues)));
        return foundValues;
    }

    /// <summary>
    /// Resolves the schema elements of the action references, composes their variable names and expressions and registers the variables in the document.
    /// </summary>
    public List<InternalReferenceDescriptor> EnrichActionReferences(FlowDocument document, List<InternalReferenceDescriptor> actionReferences)
    {
        foreach (var dynamicItem in actionReferences)
        {
            foreach (var item in dynamicItem.Items)
            {
                // item.Value must be a GUID string. new Guid throws on any other format, which
                // aborts enrichment of the remaining references.
                item.SchemaElement = schemaAttributeService.GetSchemaObjectOrDefault(new Guid(item.Value));
            }

            (dynamicItem.VariableName, dynamicItem.Expression) = GetVariableNameAndExpression(dynamicItem);

            var parameter = document.GetParameter(dynamicItem.SourceActionId, dynamicItem.SourcePropertyName)?.Descriptor;

            var targetConfiguration = dynamicItem.TargetConfiguration ?? parameter?.EditorConfiguration;
            // A non-empty target configuration that does not transform to a fragment keeps its own
            // target. In that case expectedDd is null, so a relation ending falls back to
            // ObjectId. Otherwise the configured Dd is used, and failing that the reference's
            // target class name.
            var keepsConfiguredTarget = targetConfiguration?.IsEmpty == false && !targetConfiguration.TransformToFragmentId;

            var expectedDd = keepsConfiguredTarget
                ? null
                : targetConfiguration?.Dd is { } targetDd && targetDd.IsNotEmpty()
                    ? targetDd
                    : dynamicItem.TargetClassName;

            InferSpecialEnding(dynamicItem, expectedDd);
            
            VariableService.GetOrAddVariable(document, dynamicItem.VariableName, GetVariableType(dynamicItem, parameter));
        }

        return actionReferences;
    }

    private (string, string) GetVariableNameAndExpression(InternalReferenceDescriptor reference)
    {
        // The base name comes from the source action id and property name. Path parts are appended
        // to it with underscores as the expression grows.
        var variableName = new StringBuilder(VariableService.ComposeName([reference.SourceActionId, reference.SourcePropertyName]));
        var expression = new StringBuilder();

        switch (variableName.ToString())
        {
            // Underscores between the words are optional and any digits may appear. A matching
            // name gets a fixed count subquery as its expression and a Decimal type, skipping path
            // composition.
            case var s when Regex.Match(s, "Major_*Incident_*Proposal_*Available_*\\d*_*RelatedTicketsNumber").Success:

                expression.Append("Subquery([SchemaRelation-SPSActivityClassBase2SPSActivityClassBase] as rel, count(rel.*), rel.ChildActivities = base.ID)");
                reference.ValueType = ParameterDataType.Decimal;
                return BuildResult();

            default:
                // Each resolved item adds one path segment. Items whose schema element is neither
                // an attribute nor a relation contribute a null path.
                if (reference.Items.Length != 0)
                {
                    foreach (var dynamicItem in reference.Items)
                    {
                        AppendPathPart(dynamicItem.ParentDataDefinition, GetPathPart(dynamicItem));
                    }

                    return BuildResult();
                }

                var targetConfiguration = reference.TargetConfiguration;
                // When a target configuration exists, a class is used only if it transforms to a
                // fragment and has a non-empty Dd. Without a configuration, the source's target
                // class name is used.
                var expectedDd = targetConfiguration != null
                    ? (targetConfiguration.TransformToFragmentId && targetConfiguration.Dd.IsNotEmpty() ? targetConfiguration.Dd! : null)
                    : reference.Source?.TargetClassName;

                if (expectedDd.IsNullOrEmpty())
                {
                    return BuildResult();
                }

                // With no items, the reference points at the target class's ID, so it is typed as
                // Relation.
                AppendPathPart(expectedDd, "ID");
                reference.ValueType = ParameterDataType.Relation;

                return BuildResult();
        }

        (string, string) BuildResult()
        {
            return (variableName.ToString(), expression.ToString());
        }

        void AppendPathPart(string schemaObject, string path)
        {
            // The first segment is written bare and later ones are prefixed with a dot, giving for
            // example T(A).x.T(B).y.
            expression.AppendFormat(expression.Length == 0 ? "{0}" : ".{0}", FormatPathPart(schemaObject, path));

            // The schema object name goes into the variable name only when it differs from the
            // source's own data definition. This keeps names short for fields on the source class.
            if (!schemaObject.IsNullOrEmpty() && !string.Equals(schemaObject, reference.Source?.SourceDataDefinition, StringComparison.Ordinal))
            {
                AppendVariableNamePart(schemaObject);
            }

            AppendVariableNamePart(path);
        }

        string FormatPathPart(string schemaObject, string path)
        {
            if (schemaObject.IsNullOrEmpty())
            {
                return path;
            }

            // For schema object "Task" and path "ID", a type class yields "UsedInTypeTask.ID";
            // anything else yields "T(Task).ID".
            var formatString = "ID".Equals(path, StringComparison.OrdinalIgnoreCase) && schemaService.GetClassByName(schemaObject).IsTypeClass
                ? "UsedInType{0}.{1}"
                : "T({0}).{1}";

            return string.Format(formatString, schemaObject, path);
        }

        void AppendVariableNamePart(string part)
        {
            variableName.AppendFormat("_{0}", part);
        }
    }

    private static string? GetPathPart(DynamicItemValue value)
    {
        // For a relation whose left attribute is an Array, the right-hand attribute name is used
        // as the path; otherwise the left-hand name.
        return value.SchemaElement switch
        {
            AttributeSchema attribute => attribute.InternalName,
            RelationSchema relation => relation.AttributeDataTypeLeft == DataType.Array ? relation.AttributeNameRight : relation.AttributeNameLeft,
            _ => null
        };
    }

    private ParameterDataType GetVariableType(InternalReferenceDescriptor actionReference, FlowActionPropertyInfo parameter)
    {
        var type = actionReference.ValueType.Coalesce(parameter?.DataType);
        var className = actionReference.TargetConfiguration?.Dd;

        if (type.IsSet() || className is not null && className.IsNullOrEmpty())
        {
            return type;
        }

        // For an unset type with a class name, a pickup object class is stored as a Decimal. Any
        // other class is treated as a Relation.
        if (wdDbHelper.GetSchemaItem(className!) is ObjectClassSchema { IsPickup: true })
        {
            return ParameterDataType.Decimal;
        }

        return ParameterDataType.Relation;
    }

    private static string AddExpressionPart(string expression, string part)
    {
        // An empty or null expression starts with the part itself (or "" for a null part);
        // otherwise the part is joined with a dot.
        return expression.IsNullOrEmpty() ? part ?? "" : expression + "." + part;
    }

    private void InferSpecialEnding(InternalReferenceDescriptor actionReference, string? expectedDd)
    {
        var lastValue = actionReference.Items.LastOrDefault();
        var lastSchema = lastValue?.SchemaElement;
        // Only references ending in a relation or a pickup attribute get an ending; all others
        // return unchanged.
        var isCatalog = lastSchema is AttributeSchema { IsPickup: true };

        if (lastSchema?.SchemaType != SchemaType.Relation && !isCatalog)
        {
            return;
        }

        switch (actionReference.ValueType)
        {
            // For example, with expectedDd "Person" the name gains "_Person_Id" and the expression
            // gains ".T(Person).ID". Without a class, the object id expression is used instead.
            case ParameterDataType.Relation:
                if (!expectedDd.IsNullOrEmpty())
                {
                    actionReference.VariableName += "_" + expectedDd + "_Id";
                    actionReference.Expression = AddExpressionPart(actionReference.Expression, $"T({expectedDd}).ID");
                }
                else
                {
                    actionReference.VariableName += "_ObjectId";
                    actionReference.Expression = AddExpressionPart(actionReference.Expression, "[Expression-ObjectID]");
                }

                break;
            // Catalog attributes typed as List resolve to their display string.
            case ParameterDataType.List when isCatalog:

                actionReference.VariableName += "_DisplayName";
                actionReference.Expression = AddExpressionPart(actionReference.Expression, "DisplayString");

                break;

            // This case is reached only for relations, so lastValue is non-null here. The display
            // expression is appended in brackets with no dot, falling back to casting ID to string
            // when the class has none.
            case ParameterDataType.List:

                actionReference.VariableName += "_DisplayName";

                // Object Class name can directly be passed to the schema engine function
                var display = (schemaService.GetClass(lastValue.ClassName ?? lastValue.ParentDataDefinition) as SchemaObject)?.DisplayExpression ?? "Cast(ID, string)";
                actionReference.Expression += $"[{display}]";

                break;
        }
    }

    #endregion
}
