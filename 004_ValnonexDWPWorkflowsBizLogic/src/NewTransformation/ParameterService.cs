/*
 * Turns a flow document's action parameters into values on workflow activity properties, and
 * parses raw JSON parameter payloads into typed parameter objects. MapPropertiesToParameters walks
 * each property extracted from the activity and finds the action parameter with the same name. It
 * passes that parameter through SetValue and PrepareActivityValue, which choose a conversion by
 * the parameter's runtime kind. Many conversions also register generated arguments on the
 * activity's InternalArguments and variables on the document, so the returned value only works
 * together with those registrations. ParseParameter is the parsing side: it builds expression,
 * parameters, condition or expression-builder objects from JSON, and DTO items are parsed
 * recursively through ParseParameter.
 */
using System;
using System.Activities;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using Valnonex.Common;
using Valnonex.DWP.Workflows.Contracts;
using Valnonex.DWP.Workflows.Contracts.Code;
using Valnonex.DWP.Workflows.Contracts.DataContracts.Actions;
using Valnonex.DWP.Workflows.Contracts.Editors;
using Valnonex.DWP.Workflows.Contracts.Exceptions;
using Valnonex.DWP.Workflows.Contracts.NewDocument;
using Valnonex.DWP.Workflows.Contracts.NewDocument.Items;
using Valnonex.DWP.Workflows.Contracts.NewDocument.Parameters;
using Valnonex.DWP.Workflows.Contracts.Xaml.Transformation;
using Valnonex.DWP.Workflows.BizLogic.Extensions;
using Valnonex.Persistence.Contracts;
using Valnonex.Workflows.Activities;
using Valnonex.Workflows.Activities.Common.Data;
using Valnonex.Workflows.Activities.Common.Data.ManageObjects;
using Microsoft.VisualBasic.Activities;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Valnonex.DWP.Workflows.BizLogic.NewTransformation
{
    /// <summary>
    /// Holds only injected services and a static regex, so each call works purely through the
    /// document, action and activity it is given.
    /// </summary>
    public class ParameterService : IParameterService
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)] private readonly ISchemaService schemaService;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)] private readonly IEnumerationProvider enumerationProvider;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)] private readonly IWdDbHelper wdDbHelper;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)] private readonly ISyntaxService syntaxService;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly IObjectConfigurationParametersService objectConfigurationParametersService;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly IFunctionService functionService;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly IConditionService conditionService;

        public ParameterService(ISchemaService schemaService, IEnumerationProvider enumerationProvider,
            IWdDbHelper wdDbHelper, ISyntaxService syntaxService, IObjectConfigurationParametersService objectConfigurationParametersService,
            IFunctionService functionService,
            IConditionService conditionService)
        {
            this.schemaService = schemaService;
            this.enumerationProvider = enumerationProvider;
            this.wdDbHelper = wdDbHelper;
            this.syntaxService = syntaxService;
            this.objectConfigurationParametersService = objectConfigurationParametersService;
            this.functionService = functionService;
            this.conditionService = conditionService;
        }

        /// <summary>
        /// Chooses the push-notification path by an exact, case-sensitive match of the action name
        /// against "Push Notification"; every other action takes the generic path. Properties are
        /// mapped one at a time in the extractor's order, and later steps can rely on arguments and
        /// variables registered by earlier ones.
        /// </summary>
        public void MapPropertiesToParameters(FlowDocument document, FlowAction action, Activity activity)
        {
            var activityPropertyDescriptors = ActivityDescriptorPropertyExtractor.ExtractProperties(activity);
            var isPushNotification = action.Name == "Push Notification";

            foreach (var activityProperty in activityPropertyDescriptors)
                if (isPushNotification)
                    MapPropertiesToParametersPushNotifications(document, action, activity, activityProperty);
                else
                    MapPropertiesToParametersGeneric(document, action, activity, activityProperty);
        }

        /// <summary>
        /// Matches an activity property to an action parameter by property name; properties with no
        /// parameter keep their current value.
        /// </summary>
        private void MapPropertiesToParametersGeneric(FlowDocument document, FlowAction action,
            Activity activity, ActivityPropertyDescriptor activityProperty)
        {
            // ParametersState is never read from the action; it is always set to ParsingComplete.
            if (activityProperty.PropertyInfo.Name == "ParametersState")
            {
                activityProperty.SetValue(ParametersState.ParsingComplete);
                return;
            }

            var parameter = action.GetParameter(activityProperty.PropertyInfo.Name);
            if (parameter == null)
            {
                return;
            }

            SetValue(document, action, parameter, activity, activityProperty);
        }

        /// <summary>
        /// Handles push notifications. Failed is cleared, Sound gets a fixed expression, and
        /// EventName is converted to a static pickup. Every other property falls through to the
        /// generic mapping.
        /// </summary>
        private void MapPropertiesToParametersPushNotifications(FlowDocument document, FlowAction action,
            Activity activity, ActivityPropertyDescriptor activityProperty)
        {
            switch (activityProperty.PropertyInfo.Name)
            {
                case "Failed":
                    activityProperty.SetValue(null);
                    break;
                case "Sound":
                    // We use a hardcoded value here because we do not expose the setting from within the UI
                    activityProperty.SetValue(new ResourceDescriptor
                    {
                        ObjectReference = new InputVariableObjectReference
                        {
                            ArgumentKey = ArgumentUtils.GenerateName(),
                            Expression = "{ Type = 3, Value = default }".WrapWithQuotes(),
                            IsExpression = true
                        }
                    });
                    break;
                // EventName only changes when the parameter is an expression builder with a value.
                // Otherwise the property is left untouched.
                case "EventName":
                    if (
                        !(action.GetParameter(activityProperty.PropertyInfo.Name) is
                            FlowItemParameterExpressionBuilder parameter))
                    {
                        break;
                    }

                    var expressionBuilderValue = parameter.Value;
                    if (expressionBuilderValue == null)
                    {
                        break;
                    }

                    // The value is resolved with int as the expected type. The enumeration row is
                    // then chosen by Equals against that resolved object, so a row is found only
                    // when the two compare equal as objects.
                    var propertyValue = GetExpressionBuilderValue(document, action, (ActivityBase) activity,
                        expressionBuilderValue, typeof(int), parameter);

                    var dataRow = enumerationProvider.GetEnumeration("SPSPushNotificationEventPickupType", true).Rows.Cast<DataRow>()
                        .FirstOrDefault(row => ConvertHelper.ParseInt((int) row["Value"]).Equals(propertyValue));
                    // When no enumeration row matches, the property is left unset instead of
                    // failing.
                    if (dataRow != null)
                    {
                        activityProperty.SetValue(new StaticPickupReference
                        {
                            Value = ConvertHelper.ParseString(dataRow["InternalName"]),
                            DisplayString = ConvertHelper.ParseString(dataRow["DisplayString"])
                        });
                    }

                    break;
                default:
                    MapPropertiesToParametersGeneric(document, action, activity, activityProperty);
                    break;
            }
        }

        /// <summary>
        /// Picks a conversion from the parameter's runtime type. Case order matters: the
        /// ObjectConfiguration DTO case must come before the general expression-builder case, and
        /// the GetRecordData output case must come before the general output case. A null result,
        /// from the skipped output case or an unmatched kind, makes SetValue leave the property
        /// unchanged.
        /// </summary>
        private object PrepareActivityValue(FlowDocument document, FlowAction action,
            FlowItemParameter parameter, ActivityBase activity, PropertyInfo activityPropertyInfo, Type expectedType)
        {
            switch (parameter)
            {
                case FlowItemParameterExpression flowItemParameterExpression:
                {
                    // Formats each resolved argument through the syntax service, using the type of
                    // the document variable with that name when one exists; otherwise a null type
                    // is passed.
                    string ArgumentValueSelector(string v) => syntaxService.ToString(v, document.GetVariable(v)?.Type);

                    // The template has its line breaks removed and its quotes escaped, and is then
                    // wrapped as one quoted string literal. Its placeholders are filled in below.
                    var keys = flowItemParameterExpression.Template.RemoveLineBreaks()
                        .EscapeVbQuotes()
                        .WrapWithQuotes();

                    // A null Values array is treated as empty. Each value is resolved as a string
                    // before formatting.
                    var arguments = (flowItemParameterExpression.Values ?? Array.Empty<ExpressionBuilderValueInfo>()).Select(v => GetExpressionBuilderValue
                        (document, action, activity, v.Value, typeof(string), flowItemParameterExpression)
                        ?.ToString()).Select(ArgumentValueSelector).ToArray();

                    // Each "##{i}##" placeholder is replaced by a quoted " & arg & " fragment that
                    // breaks out of the literal. For example, "Hello ##{0}##" with argument name
                    // becomes "Hello " & name & "".
                    for (var i = 0; i < arguments.Length; i++)
                    {
                        keys = keys?.Replace(i.WrapWithBraces().Wrap("##"),
                            arguments[i].Wrap(" & ").WrapWithQuotes());
                    }

                    // The whole expression is stored as a string internal argument under a
                    // generated name, and that name becomes the ArgumentKey below.
                    var variableName = activity.InternalArguments.AddArgument<string>(ArgumentUtils.GenerateName(), keys);

                    // Properties that are not Argument-typed receive a ResourceDescriptor that
                    // points at the registered argument. Argument-typed properties get the VB
                    // expression directly inside an InArgument<string>.
                    if (!ArgumentUtils.IsArgument(expectedType))
                    {
                        return new ResourceDescriptor
                        {
                            ObjectReference = new InputVariableObjectReference
                            {
                                Expression = keys, IsExpression = true, ArgumentKey = variableName
                            }
                        };
                    }

                    return new InArgument<string> {Expression = new VisualBasicValue<string>(keys)};
                }
                // Applies only when the builder carries DTO items and the target property is an
                // ObjectConfiguration. A null result from the service is turned into an exception.
                case FlowItemParameterExpressionBuilder {Dto: {Count: > 0}} parameterExpressionBuilder
                    when activityPropertyInfo?.PropertyType == typeof(ObjectConfiguration):
                    return objectConfigurationParametersService.ProcessObjectConfigurationDtoParameters(
                               document, activity, parameterExpressionBuilder)
                           ?? throw new PandoraException("Only ObjectConfiguration DTOs are currently supported");
                // The object descriptor comes from the value's target class name. With a null
                // value, a null name is passed to the lookup.
                case FlowItemParameterExpressionBuilder parameterExpressionBuilder:
                {
                    var value = parameterExpressionBuilder.Value;
                    var objectDescriptor = wdDbHelper.GetObjectDescriptor(value?.TargetClassName);
                    return GetExpressionBuilderValue(document, action, activity, value, expectedType,
                        parameterExpressionBuilder, objectDescriptor);
                }
                // The condition is compiled to a VB boolean expression. Argument-typed properties
                // get it wrapped in an InArgument, and its text is also registered as a bool
                // internal argument under a generated name.
                case FlowItemParameterCondition condition:
                {
                    var value =
                        new VisualBasicValue<bool>(conditionService.ToCondition(document, condition.Value));
                    if (!ArgumentUtils.IsArgument(expectedType))
                    {
                        return value;
                    }

                    var conditionArgument = ArgumentUtils.CreateInArgument(typeof(bool), value);
                    activity.InternalArguments.AddArgument<bool>(ArgumentUtils.GenerateName(), value.ExpressionText);
                    return conditionArgument;
                }
                case FlowItemParameterParameters parameters:
                    return ProcessParameters(document, activity, parameters);
                // For GetRecordData's ObjectAttributeReferences, the break leads to the null
                // return, so SetValue leaves that property as it is.
                case FlowItemOutputParameter outputParameter
                    when (activityPropertyInfo != null &&
                          activityPropertyInfo.Name == "ObjectAttributeReferences" &&
                          activityPropertyInfo.DeclaringType?.Name == "GetRecordData"):
                    break;
                // Output parameters bind to a document variable whose name is composed from the
                // action id and the parameter name. GetOrAddVariable reuses a variable that
                // already exists with that name.
                case FlowItemOutputParameter outputParameter:
                {
                    var propertyType = activityPropertyInfo?.PropertyType;
                    var variableName = VariableService.ComposeName(action.Id, parameter.Name);

                    // A generic OutArgument<T> property takes its variable type from T. Other
                    // property types fall back to the parameter's declared DataType and IsArray
                    // flag.
                    if (propertyType?.BaseType == typeof(OutArgument) && propertyType.IsGenericType)
                    {
                        var underlyingType = propertyType.GenericTypeArguments.FirstOrDefault();
                        if (underlyingType != null)
                        {
                            var variable = VariableService.GetOrAddVariable(document, variableName,
                                underlyingType);
                            return ArgumentUtils.CreateOutArgument(variable.Type, null).WrapWithVbReference(variableName);
                        }
                    }

                    // Custom activities that yield simple values (not entire objects) will not have
                    // their ObjectReference information encapsulated into ResourceDescriptor. Instead, they
                    // are represented by a simple System.Activities.OutArgument.
                    var declaredTypeVariable = VariableService.GetOrAddVariable(document, variableName,
                        outputParameter.DataType, outputParameter.IsArray);
                    return ArgumentUtils.CreateOutArgument(declaredTypeVariable.Type, null).WrapWithVbReference(variableName);
                }
            }

            return null;
        }

        /// <summary>
        /// Skips activities that do not derive from ActivityBase. A descriptor without PropertyInfo
        /// throws, and a null prepared value leaves the property unchanged.
        /// </summary>
        private void SetValue(FlowDocument document, FlowAction action, FlowItemParameter parameter,
            Activity activity, ActivityPropertyDescriptor activityProperty)
        {
            if (!(activity is ActivityBase activityBase))
            {
                return;
            }

            var expectedType = activityProperty.PropertyInfo?.PropertyType;

            if (expectedType == null)
            {
                throw new ArgumentNullException(nameof(expectedType));
            }

            var value = PrepareActivityValue(document, action, parameter, activityBase,
                activityProperty.PropertyInfo, expectedType);

            if (value != null)
            {
                activityProperty.SetValue(value);
            }
        }

        /// <summary>
        /// Matches a {...} or [...] block that sits between two "##" markers. The match is
        /// non-greedy, and Singleline lets it span newlines. The lookarounds keep the markers out
        /// of the match: in "a ##[x]## b" the match is "[x]", so a replacement leaves the "##" in
        /// place.
        /// </summary>
        private static readonly Regex ExpressionPlaceholderRegex =
            new Regex(@"(?<=##)(\{.+?\}|\[.+?\])(?=##)", RegexOptions.Compiled | RegexOptions.Singleline);

        private static DynamicObjectReference GetParametersEnumReference(string className, string name)
        {
            return new DynamicObjectReference
            {
                BaseObjectExpression = "1=1",
                WhereExpression = new ObjectExpression
                {
                    ExpressionTemplate = $"Value = @{name}",
                    ParametersPrefix = "pickup_",
                    Parameters = new List<ObjectExpressionParameter>(1)
                    {
                        new ObjectExpressionParameter
                        {
                            VariableName = $"pickup_{name}", Name = name
                        }
                    }
                },
                ResultSchemaObject = new SchemaObjectDescriptor
                {
                    SchemaObjectName = className, SchemaObjectType = SchemaObjectType.Pickup
                }
            };
        }

        /// <summary>
        /// Produces one ObjectExpressionParameter for each key whose value array is non-empty, and
        /// only the first element of each array is used. Each branch also registers the internal
        /// argument that the produced parameter refers to.
        /// </summary>
        private ICollection<ObjectExpressionParameter> ProcessParameters(FlowDocument document,
            ActivityBase activity, FlowItemParameterParameters parameters)
        {
            var result = new List<ObjectExpressionParameter>(parameters.Parameters.Count);

            foreach (var pair in parameters.Parameters.Where(p => p.Value?.Length > 0)
                .ToDictionary(p => p.Key, p => p.Value[0]))
            {
                var value = pair.Value.Value;
                // The type is taken from the value itself, or else from the data type of its last
                // item, or else from the descriptor of the source action's parameter.
                value.Type = value.Type.Coalesce(
                    // For DynamicValue in parameters, get the data type from the items
                    value.Items?.LastOrDefault()?.DataType,
                    // or from the source action
                    document.GetParameter(value.SourceActionId, value.SourcePropertyName)?.Descriptor?.DataType
                );
                var valueType = value.Type.ToMostSuitableType();
                var variableValue = value.VariableName;
                var argumentName = pair.Key;

                var isExpression = false;
                ObjectReference objectReference = null;

                // When the type or the variable is missing, the parameter becomes the syntax
                // service's null literal, used as a string expression, and no internal argument is
                // registered.
                if (valueType == null || variableValue == null)
                {
                    variableValue = syntaxService.NullValue;
                    valueType = typeof(string);
                    isExpression = true;
                }
                else
                {
                    // The data definition is taken from the last item's configuration, then from
                    // the editor Dd of the parameter bound to the same variable, then from
                    // SourceDataDefinition. It decides whether an Int32 or Guid value is treated
                    // as a pickup or an object.
                    var editorDdValue = value.Items?.LastOrDefault()?.DataTypeConfiguration?.DataDefinition ??
                                        document.GetParameterByVariable(value.VariableName)?.Descriptor?.EditorConfiguration
                                            ?.Dd ?? value.SourceDataDefinition;
                    // Branches on the simple CLR type name, so any type named String, Int32, Guid
                    // or Boolean lands in these cases.
                    switch (valueType.Name)
                    {
                        // The following should be treated as CLR types
                        case nameof(String):
                            valueType = typeof(string);
                            activity.InternalArguments.AddArgument<string>(
                                VariableService.ComposeName(
                                    parameters.Descriptor.TechnicalName, argumentName),
                                variableValue);
                            break;

                        // The rest should be treated as ObjectReferences converted to the related type in InArgument;
                        // An integer is sent to InArgument<ObjectReference> if the pickup value is set, as the WD API
                        // expects the pickup enum values as integers.
                        case nameof(Int32):
                            // An Int32 becomes a pickup reference only when the data definition
                            // names an existing pickup. Otherwise it falls to the default string
                            // conversion.
                            if (string.IsNullOrWhiteSpace(editorDdValue) ||
                                !schemaService.PickupExists(editorDdValue))
                            {
                                goto default;
                            }

                            valueType = typeof(ObjectReference);
                            objectReference = GetParametersEnumReference(editorDdValue, argumentName);
                            activity.InternalArguments.AddArgument<int>(
                                VariableService.ComposeName("pickup", argumentName), variableValue);
                            break;
                        // A Guid becomes an object reference only when the data definition names
                        // an existing class. Otherwise it falls to the default string conversion.
                        case nameof(Guid):
                            if (string.IsNullOrWhiteSpace(editorDdValue) ||
                                !schemaService.ClassExists(editorDdValue))
                            {
                                goto default;
                            }

                            valueType = typeof(ObjectReference);
                            var argumentKey = "object_" + argumentName;

                            objectReference = new InputVariableObjectReference
                            {
                                ArgumentKey = argumentKey,
                                ResultSchemaObject = wdDbHelper.GetObjectDescriptor(editorDdValue)
                            };

                            // This will insert the argument value in parameters of the activity
                            activity.InternalArguments.AddArgument<Guid>(argumentKey, variableValue);
                            break;
                        // Booleans always map to the yes/no pickup. The VB If expression turns the
                        // bool into 1 or 0 for the pickup argument.
                        case nameof(Boolean):
                            valueType = typeof(ObjectReference);
                            // Although WD sends pickup values to WS as Int32, our API expects boolean values
                            // from pickups; values will be sent from WS as Int32 for SPS
                            objectReference = GetParametersEnumReference("SPSGeneralPickupYesNo", argumentName);
                            // Prepare boolean argument, send it to the activity
                            activity.InternalArguments.AddArgument<int>(
                                "pickup_" + argumentName, $"If({variableValue}, 1, 0)");
                            break;
                        // Other types are sent as strings: for example, variable total becomes the
                        // expression "total.ToString()".
                        default:
                            valueType = typeof(string);
                            variableValue += ".ToString()";
                            isExpression = true;
                            activity.InternalArguments.AddArgument<string>(
                                VariableService.ComposeName(
                                    parameters.Descriptor.TechnicalName, argumentName),
                                variableValue);
                            break;
                    }
                }

                // ObjectReference is a list with at most one item and is never null.
                var transformedValue = new ObjectExpressionParameter
                {
                    IsExpression = isExpression,
                    Name = argumentName,
                    VariableType = valueType,
                    VariableName = variableValue,
                    ObjectReference =
                        objectReference != null ? new List<ObjectReference>(1) {objectReference} : new List<ObjectReference>()
                };
                result.Add(transformedValue);
            }

            return result;
        }

        /// <summary>
        /// Value types get their default instance (0 for int), and reference types get null.
        /// </summary>
        private static object GetDefaultValue(Type t) => t.IsValueType ? Activator.CreateInstance(t) : null;

        /// <summary>
        /// Checks run in a fixed order: Argument types (even with a null value), then null,
        /// pickups, ObjectReference, a list of ObjectReference, static values, functions,
        /// ResourceDescriptor, and ObjectExpression. Anything else falls back to the raw value or
        /// the variable name.
        /// </summary>
        private object GetExpressionBuilderValue(FlowDocument document, FlowAction action, ActivityBase activity,
            ExpressionBuilderValue value, Type expectedType, FlowItemParameter parameter,
            SchemaObjectDescriptor objectDescriptor = null)
        {
            if (ArgumentUtils.IsArgument(expectedType))
            {
                return GetExpressionBuilderArgumentValue(document, value, expectedType);
            }

            if (value == null)
            {
                return GetDefaultValue(expectedType);
            }

            var staticValue = value.StaticValue;

            // A static pickup is resolved to a static reference. A non-static one needs a
            // variable, which is registered as an int pickup argument; the returned tuple supplies
            // the key (Item1) and the argument (Item2).
            if (expectedType == typeof(PickupReference))
            {
                if (staticValue != null)
                {
                    return wdDbHelper.GetStaticPickupReference(staticValue.ReferenceTo,
                        staticValue.EnumerationValue);
                }

                if (value.VariableName.IsNullOrEmpty())
                {
                    throw new ArgumentException("value",
                        $"Value {value} as a non-static value is invalid at this point");
                }

                var argument = document.AddVariableArgument<int>(value.VariableName, ParameterDataType.Pickup,
                    activity);

                return new ExpressionPickupReference
                {
                    Argument = argument.Item2,
                    ArgumentKey = argument.Item1,
                    Expression = value.VariableName,
                    ResultSchemaObject = wdDbHelper.GetObjectDescriptor(value.Items?.LastOrDefault()
                        ?.DataTypeConfiguration.DataDefinition)
                    // Note the DataDefinition variable -- it points to the actual pickup in expressions
                };
            }

            if (expectedType == typeof(ObjectReference))
            {
                return GetExpressionBuilderObjectReferenceValue(activity, parameter, value, objectDescriptor);
            }

            // Each value of the builder is converted on its own. A builder with null Values yields
            // null rather than an empty list.
            if ((expectedType == typeof(List<ObjectReference>)) && (parameter is FlowItemParameterExpressionBuilder expressionBuilder))
            {
                var objectReferences =
                    (expressionBuilder.Values != null) ?
                        expressionBuilder.Values.Select(r => GetExpressionBuilderObjectReferenceValue(activity, parameter, r.Value, objectDescriptor))
                            .Cast<ObjectReference>().ToList() : null;

                return objectReferences;
            }

            // For static values, a plain Value is returned as is, or wrapped as a
            // ResourceDescriptor. An empty ObjectId gives the enumeration value. An ObjectId gives
            // the id, or a where expression when an ObjectExpression is expected.
            if (staticValue != null)
            {
                if (staticValue.Value != null)
                {
                    return expectedType == typeof(ResourceDescriptor)
                        ? ToResourceDescriptor(document, activity, staticValue.Value)
                        : staticValue.Value;
                }

                if (staticValue.ObjectId.IsEmpty())
                {
                    return staticValue.EnumerationValue;
                }

                if (expectedType != typeof(ObjectExpression))
                {
                    return staticValue.ObjectId;
                }

                // The static id is bound through a Guid variable named from the action id, the
                // parameter name and "TargetId".
                var variableName = VariableService.ComposeName(action.Id, parameter.Name, "TargetId");
                var inArgument = ArgumentUtils.CreateInArgument(typeof(Guid), staticValue.ObjectId);

                return ToObjectExpression(document, action, activity,
                    wdDbHelper.GetSchemaItem(staticValue.ReferenceTo), variableName, inArgument);
            }

            var function = value.Function;
            if (function != null)
            {
                return functionService.GetFunctionValue(function, expectedType == typeof(string));
            }

            if (expectedType == typeof(ResourceDescriptor))
            {
                return ToResourceDescriptor(document, activity, value.Value, value.VariableName);
            }

            // This fallback covers every other type, and also ObjectExpression when there is no
            // variable: it returns Value if set, otherwise the variable name.
            if (expectedType != typeof(ObjectExpression) || value.VariableName.IsNullOrEmpty())
            {
                return value.Value ?? value.VariableName;
            }

            // Builds the where expression from a variable, whose VB value feeds a Guid argument.
            // The schema comes from objectDescriptor, which may be null.
            return ToObjectExpression(document, action, activity,
                wdDbHelper.GetSchemaItem(objectDescriptor?.SchemaObjectName), value.VariableName, new InArgument<Guid>().WrapWithVbValue(value.VariableName));
        }

        /// <summary>
        /// Builds an ObjectExpression that selects a record by its TargetId. When the class is used
        /// in other types, the template also matches [Expression-ObjectID]. GetSingleRecordData
        /// activities also get an attribute reference and an output bound to a result variable.
        /// </summary>
        private static ObjectExpression ToObjectExpression(FlowDocument document, FlowAction action, ActivityBase activity,
            SchemaObject schemaItem, string variableName, InArgument value)
        {
            var expressionValue = new ObjectExpression
                {
                    SchemaEntityId = schemaItem.Id,
                    ParametersPrefix = "WhereExpression",
                    ExpressionTemplate =
                        ((schemaItem is ObjectClassSchema objectClassSchema &&
                          objectClassSchema.UsedInTypes?.Length > 0)
                            ? "ID = @TargetId or [Expression-ObjectID] = @TargetId"
                            : "ID = @TargetId"),
                    Parameters = new List<ObjectExpressionParameter>(1)
                    {
                        new ObjectExpressionParameter
                        {
                            Name = "TargetId",
                            VariableName = variableName,
                            VariableType = typeof(Guid),
                            IsExpression = true
                        }
                    }
                };

            // Ensures a Guid variable with this name exists in the document, reusing one that is
            // already present.
            VariableService.GetOrAddVariable(document, variableName, ParameterDataType.Guid);

            // Stores the argument under the key "WhereExpressionTargetId" (prefix plus parameter
            // name). The indexer overwrites any earlier entry with that key.
            activity.InternalArguments[expressionValue.ParametersPrefix + expressionValue.Parameters[0].Name] =
                value;

            if (activity is GetSingleRecordData getSingleRecordData)
            {
                // The result variable is named from the action id and "ObjectAttributeReferences".
                // Pickups read their int Value; other classes read their Guid Id.
                var resultVariableName = VariableService.ComposeName(action.Id, "ObjectAttributeReferences");

                var objectAttributeReference = (schemaItem is ObjectClassSchema {IsPickup: true})
                    ? new ObjectAttributeReference
                    {
                        Expression = "Value",
                        ResultType = typeof(int),
                        ResultVariableName =
                            VariableService.GetOrAddVariable(document, resultVariableName, ParameterDataType.Integer).Name
                    }
                    : new ObjectAttributeReference
                    {
                        Expression = "Id",
                        ResultType = typeof(Guid),
                        ResultVariableName = VariableService.GetOrAddVariable(document, resultVariableName, ParameterDataType.Guid).Name
                    };

                getSingleRecordData.ObjectAttributeReferences.Add(objectAttributeReference);
                // The output is keyed by the attribute expression ("Value" or "Id") and bound by
                // VB reference to the result variable.
                getSingleRecordData.Outputs.Add(objectAttributeReference.Expression,
                    ArgumentUtils.CreateOutArgument(objectAttributeReference.ResultType, null).WrapWithVbReference(objectAttributeReference.ResultVariableName));
            }

            return expressionValue;
        }

        /// <summary>
        /// A non-null value becomes a quoted, escaped VB string literal: for example, abc becomes
        /// "abc". A null value binds instead to the document string variable named variableName,
        /// which is added if absent. Both forms are registered under a generated argument key.
        /// </summary>
        private static ResourceDescriptor ToResourceDescriptor(FlowDocument document, ActivityBase activity, object value,
            string variableName = null)
        {
            var argumentKey = ArgumentUtils.GenerateName();
            var str = (value != null) ? value.ToString().EscapeVbQuotes().WrapWithQuotes() : null;
            var inArgument = str == null ? new InArgument<string>(VariableService.GetOrAddVariable(document, variableName, ParameterDataType.String).XamlVariable) : ArgumentUtils.CreateInArgument(typeof(string), str);

            // This will insert the argument value in parameters of the activity
            activity.InternalArguments.Add(argumentKey, inArgument);

            return new ResourceDescriptor
            {
                ObjectReference = new InputVariableObjectReference
                {
                    Expression = str ?? variableName, IsExpression = true, ArgumentKey = argumentKey
                }
            };
        }

        /// <summary>
        /// A variable reference registers a Guid argument named from the activity id and the
        /// parameter name. Otherwise a static value is required. Pickups are returned as they are;
        /// other objects are looked up by class to replace the id and display string.
        /// </summary>
        private object GetExpressionBuilderObjectReferenceValue(ActivityBase activity, FlowItemParameter parameter, 
            ExpressionBuilderValue value, SchemaObjectDescriptor objectDescriptor)
        {
            var variableName = value.VariableName;
            var staticValue = value.StaticValue;

            if (variableName != null)
            {
                var arg = activity.InternalArguments.AddArgument<Guid>(
                    VariableService.ComposeName(activity.Id, parameter.Name), variableName);

                return new InputVariableObjectReference
                {
                    IsExpression = false, IsMultiple = false, ArgumentKey = arg, Expression = variableName,
                    // Using an expression variable as a parameter value does not allow the ResultSchemaObject of the
                    // activity property to be retrieved properly. Therefore it is included separately here.
                    ResultSchemaObject = objectDescriptor ?? wdDbHelper.GetObjectDescriptor(staticValue?.ReferenceTo)
                };
            }

            if (staticValue == null)
            {
                throw new TransformationException(
                    "Expression Builder object reference should rely on a variable or a static value. Neither is set.");
            }

            var objectReference = new StaticObjectReference
            {
                Id = staticValue.ObjectId, 
                // Using an expression variable as a parameter value does not allow the ResultSchemaObject of the
                // activity property to be retrieved properly. Therefore it is included separately here.
                ResultSchemaObject = objectDescriptor ?? wdDbHelper.GetObjectDescriptor(staticValue.ReferenceTo)
            };

            // Pickup references skip the object and fragment lookup and keep the static id.
            if (objectReference.ResultSchemaObject.SchemaObjectType == SchemaObjectType.Pickup)
            {
                return objectReference;
            }

            var editorConfiguration = parameter.Descriptor?.EditorConfiguration;

            // The class name comes from the editor's Dd, or else from the base class of the
            // referenced type.
            var className = editorConfiguration?.Dd ??
                            schemaService.GetType(staticValue.ReferenceTo).BaseClass.InternalName;
            Guid id;
            string displayString;

            // Fragment details are used only when the editor has a non-empty Dd and
            // TransformToFragmentId is set; all other cases use object details.
            if (editorConfiguration != null && editorConfiguration.Dd.IsNotEmpty() &&
                editorConfiguration.TransformToFragmentId)
            {
                (id, displayString) = wdDbHelper.GetFragmentDetails(className, staticValue.ObjectId);
            }
            else
            {
                (id, displayString) = wdDbHelper.GetObjectDetails(className, staticValue.ObjectId);
            }

            // An empty id from the lookup leaves the reference as first built, with the static id
            // and the original descriptor.
            if (id.IsEmpty())
            {
                return objectReference;
            }

            objectReference.ResultSchemaObject = wdDbHelper.GetObjectDescriptor(className);
            objectReference.Id = id;
            objectReference.DisplayString = displayString;
            return objectReference;
        }

        /// <summary>
        /// Builds an InArgument of the argument's generic type. Sources are used in order:
        /// variable, raw value, static value, enumeration value or object id. It returns null for a
        /// null value, or for a static value with neither Value nor ReferenceTo.
        /// </summary>
        private static Argument GetExpressionBuilderArgumentValue(FlowDocument document, ExpressionBuilderValue value,
            Type expectedType)
        {
            var innerType = expectedType.GenericTypeArguments[0];
            if (value == null)
            {
                return null;
            }

            var variableValue = value.VariableName;
            var inArgument = ArgumentUtils.CreateInArgument(innerType, null);

            if (variableValue != null)
            {
                var underlyingType = expectedType.GenericTypeArguments.FirstOrDefault();
                // When the target is an array whose element type equals the variable's type, the
                // name is wrapped in braces to form a VB array literal: for example, x becomes {x}
                // for an InArgument of string[] fed by a string variable.
                var outArray = underlyingType is {IsArray: true} &&
                               underlyingType.GetElementType() == document.GetVariable(variableValue).XamlVariable.Type;

                return inArgument.WrapWithVbValue(outArray ? variableValue.WrapWithBraces() : variableValue);
            }

            var staticValue = value.StaticValue;
            if (staticValue == null)
            {
                return inArgument.WrapWithVbValue(value.Value);
            }

            if (staticValue.Value != null)
            {
                return inArgument.WrapWithVbValue(staticValue.Value.ToString());
            }

            if (staticValue.ReferenceTo == null)
            {
                return null;
            }

            // An empty ObjectId means the static value refers to an enumeration entry, so the
            // enumeration value is used instead.
            var fragmentValue = staticValue.ObjectId.IsEmpty() ? (object) staticValue.EnumerationValue : staticValue.ObjectId;
            return inArgument.WrapWithVbValue(fragmentValue);
        }

        /// <summary>
        /// Parses by PropertyValueType and then copies Name, Type, IsArray and Direction onto the
        /// result. An unknown type throws ArgumentOutOfRangeException.
        /// </summary>
        public FlowItemParameter ParseParameter(FlowItemParameterRaw parameter)
        {
            FlowItemParameter parsedParameter;
            switch (parameter.Type)
            {
                case PropertyValueType.Expression:
                    parsedParameter = ParseExpression(parameter);
                    break;
                case PropertyValueType.Parameters:
                    parsedParameter = ParseParametersValue(parameter.RawValue);
                    break;
                case PropertyValueType.ConditionObject:
                    parsedParameter = ParseCondition(parameter.RawValue);
                    break;
                case PropertyValueType.ExpressionBuilder:
                    // An expression-builder payload whose first item has type 28 is parsed as a
                    // condition from that item's nested "value"; any other payload is parsed as a
                    // builder.
                    if (!IsConditionTypeValue(parameter.RawValue))
                    {
                        parsedParameter = ParseExpressionBuilder(parameter.RawValue);
                        break;
                    }

                    parsedParameter = ParseCondition(GetRawValueFirstItemProperty(parameter.RawValue, "value"));
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }


            parsedParameter.Name = parameter.Name;
            parsedParameter.Type = parameter.Type;
            parsedParameter.IsArray = parameter.IsArray;
            parsedParameter.Direction = parameter.Direction;

            return parsedParameter;
        }

        /// <summary>
        /// True only when the first item's value.type is an integer token equal to 28; a missing or
        /// non-integer token gives false.
        /// </summary>
        private static bool IsConditionTypeValue(JToken value)
        {
            return GetRawValueFirstItemProperty(value, "type") is JValue rawValueType &&
                   rawValueType.Type == JTokenType.Integer && rawValueType.Value<int>() ==
                   28;
        }

        /// <summary>
        /// A null token is deserialized from "{}", which gives a ConditionItem with default members
        /// instead of null.
        /// </summary>
        private static FlowItemParameterCondition ParseCondition(JToken value)
        {
            return new FlowItemParameterCondition
            {
                Value = JsonConvert.DeserializeObject<ConditionItem>(value?.ToString() ?? "{}")
            };
        }

        /// <summary>
        /// Reads source[0]["value"][propertyName], meaning the first child of the source. It
        /// returns null as soon as any step is missing.
        /// </summary>
        private static JToken GetRawValueFirstItemProperty(JToken source, string propertyName)
        {
            const string value = "value";
            var valueObject = source?.FirstOrDefault()?[value];
            return valueObject?[propertyName];
        }

        /// <summary>
        /// A non-array payload gives an empty Values array. Each element is deserialized and then
        /// processed so that static values and functions are filled in.
        /// </summary>
        private FlowItemParameterExpressionBuilder ParseExpressionBuilder(JToken parameterJson)
        {
            var expressionBuilderValue =
                new FlowItemParameterExpressionBuilder
                {
                    Values = ((parameterJson as JArray) ?? new JArray()).Select(v =>
                    {
                        var value = JsonConvert.DeserializeObject<ExpressionBuilderValueInfo>(v.ToString());
                        return ProcessValueInfo(value);
                    }).ToArray()
                };

            var flowItemParameterExpression = expressionBuilderValue.Value;
            if (flowItemParameterExpression == null)
            {
                return expressionBuilderValue;
            }

            // Dto is filled from an Object value's "value" object (key to array), or from a
            // KeyValueList's "Items" array of key/value entries. Otherwise it is left as it was.
            // Duplicate keys make ToDictionary throw, and non-array entries map to null.
            expressionBuilderValue.Dto = flowItemParameterExpression.Type switch
            {
                ParameterDataType.Object when
                    flowItemParameterExpression.Value["value"] is
                        IDictionary<string, JToken> obj =>
                    ParseDtoItems(obj.ToDictionary(x => x.Key, x => x.Value as JArray)),
                ParameterDataType.KeyValueList when
                    flowItemParameterExpression.Value["Items"] is
                        JArray arr =>
                    ParseDtoItems(arr.ToDictionary(x => x.Value<string>("key"), x => x["value"] as JArray)),
                _ => expressionBuilderValue.Dto
            };
            return expressionBuilderValue;
        }

        /// <summary>
        /// Operation nodes with a function get each function parameter's raw values processed
        /// recursively, each wrapped in its own single-value builder, and the function descriptor
        /// is looked up by name.
        /// </summary>
        private ExpressionBuilderValueInfo ProcessValueInfo(ExpressionBuilderValueInfo value)
        {
            if (value.NodeType == NodeValueType.Operation
                && value.Value?.Function is { } function)
            {
                foreach (var parameter in function.Parameters)
                {
                    parameter.Value = parameter.RawValue.Select(s => new FlowItemParameterExpressionBuilder
                    {
                        Values = new[]
                        {
                            ProcessValueInfo(s)
                        }
                    }).ToArray();
                }

                function.Descriptor = functionService.GetFunction(function.Name);
            }

            var jToken = value.Value?.Value;
            if (!(jToken?.ToString() is { } tokenValue))
            {
                return value;
            }

            // Text starting with "{" is deserialized as a whole StaticValue, replacing any
            // existing one.
            if (tokenValue.StartsWith("{"))
            {
                value.Value.StaticValue = JsonConvert.DeserializeObject<StaticValue>(tokenValue);
            }
            else
            {
                (value.Value.StaticValue ??= new StaticValue()).Value = value.Value.Type switch
                {
                    ParameterDataType.DateTime when jToken.Type == JTokenType.Date => (object) ((DateTime)jToken).ToString("O"),
                    ParameterDataType.Bool when jToken.Type == JTokenType.Boolean => ((bool)jToken),
                    _ => tokenValue
                };
            }

            return value;
        }

        /// <summary>
        /// Only an object with an "Items" object is parsed into the dictionary; any other shape
        /// gives an empty dictionary.
        /// </summary>
        private static FlowItemParameterParameters ParseParametersValue(JToken parameterJson)
        {
            var parameterDictionary = new FlowItemParameterParameters
            {
                Parameters = // Object parameter
                    parameterJson is JObject jObject && jObject["Items"] is JObject items
                        ? JsonConvert.DeserializeObject<Dictionary<string, ExpressionBuilderValueInfo[]>>(items.ToString())
                        : new Dictionary<string, ExpressionBuilderValueInfo[]>() // List parameter, safe to assume it's empty here
            };
            return parameterDictionary;
        }


        /// <summary>
        /// Orders matches longest first, so a match that is also part of a longer one is replaced
        /// only after the longer one.
        /// </summary>
        private static string[] GetPlaceholderMatches(string text) => ExpressionPlaceholderRegex
            .Matches(text).Cast<Match>().Select(m => m.Value).OrderByDescending(m => m.Length).ToArray();


        /// <summary>
        /// Swaps each "##...##" block for numbered placeholders and collects the decoded values in
        /// the same order. For example, in "Hi ##{a}## ##[{b},{c}]##" the longer list is handled
        /// first and becomes "{0}{1}", then "{a}" becomes "{2}". So the numbering follows match
        /// length, not position in the text.
        /// </summary>
        private static FlowItemParameterExpression ParseExpression(FlowItemParameterRaw parameter)
        {
            if (parameter == null)
            {
                return null;
            }

            var text = parameter.RawValue.ToString();

            var valueReferences = new List<ExpressionBuilderValueInfo>();
            var i = 0;
            foreach (var match in GetPlaceholderMatches(text))
            {
                // Outer brackets are trimmed and re-added, so that both a single {...} object and
                // a [...] list deserialize as an array.
                var builderValue = JsonConvert.DeserializeObject<
                    ExpressionBuilderValueInfo[]>($"[{match.TrimStart('[').TrimEnd(']')}]");

                valueReferences.AddRange(builderValue);

                var replacement = string.Join("", Enumerable.Range(i, builderValue.Length)
                    .Select(x => x.WrapWithBraces()));

                i += builderValue.Length;
                text = text.Replace(match, replacement);
            }

            return new FlowItemParameterExpression
            {
                Name = parameter.Name, Values = valueReferences.ToArray(), Template = text
            };
        }

        /// <summary>
        /// A string-typed value (type equal to ParameterDataType.String) whose text contains "##"
        /// is parsed as an Expression. Anything else is wrapped in a one-element array and parsed
        /// as an expression builder, which may still turn out to be a condition.
        /// </summary>
        private FlowItemParameter ParseDtoItem(JToken json, string parameterKey)
        {
            return json.SelectToken("value.type") is JValue { Type: JTokenType.Integer } b
                   && b.Value<int>() == (int)ParameterDataType.String &&
                   json.SelectToken("value.value") is JValue { Type: JTokenType.String } c
                   && c.ToString(CultureInfo.InvariantCulture).Contains("##")
                ? ParseParameter(new FlowItemParameterRaw {
                    RawValue = json.SelectToken("value.value"),
                    Type = PropertyValueType.Expression,
                    Name = parameterKey
                })
                : ParseParameter(new FlowItemParameterRaw {
                    RawValue = new JArray() {json},
                    Type = PropertyValueType.ExpressionBuilder,
                    Name = parameterKey
                });
        }

        /// <summary>
        /// Keeps only builder and condition results, so items parsed as Expressions are dropped. A
        /// null array stays null for its key.
        /// </summary>
        private Dictionary<string, FlowItemParameter[]> ParseDtoItems(Dictionary<string, JArray> items) =>
            items.ToDictionary(p => p.Key,
                p => p.Value?.Select(x => ParseDtoItem(x, p.Key))
                    .Where(x => x is FlowItemParameterExpressionBuilder or FlowItemParameterCondition)
                    .ToArray());
    }
}
