/*
 * Turns an expression-builder parameter tree from a flow document into an ObjectConfiguration that
 * lists fragment operations for object classes. The public method reads the "fragments" entry into
 * plain SingleFragments. It reads the create, update and delete parts of the "multiFragments"
 * entry into one MultiFragment per class name. Each attribute value becomes a clear, pickup,
 * relation, function, template-expression or static/variable reference. Most of these value kinds
 * register a new generated InArgument on the supplied activity, so building the configuration also
 * changes that activity's InternalArguments. Class lookups go through the schema service, and
 * object descriptors and fragment details go through the database helper.
 */
using System;
using System.Activities;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using Valnonex.DWP.Workflows.BizLogic.Extensions;
using Valnonex.DWP.Workflows.Contracts;
using Valnonex.DWP.Workflows.Contracts.Code;
using Valnonex.DWP.Workflows.Contracts.DataContracts;
using Valnonex.DWP.Workflows.Contracts.DataContracts.Actions;
using Valnonex.DWP.Workflows.Contracts.Exceptions;
using Valnonex.DWP.Workflows.Contracts.NewDocument;
using Valnonex.DWP.Workflows.Contracts.NewDocument.Parameters;
using Valnonex.Persistence.Contracts;
using Valnonex.Workflows.Activities;
using Valnonex.Workflows.Activities.Common.Data;
using Valnonex.Workflows.Activities.Common.Data.ManageObjects;

namespace Valnonex.DWP.Workflows.BizLogic.NewTransformation
{
    public class ObjectConfigurationParametersService : IObjectConfigurationParametersService
    {
        /// <summary>
        /// The injected services are stored once and are only read afterwards. Schema, database and
        /// condition lookups serve the attribute and filter parsing, while the function and syntax
        /// services turn function values and variables into expression text.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly ISchemaService schemaService;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly IWdDbHelper wdDbHelper;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly ISyntaxService syntaxService;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly IConditionService conditionService;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly IFunctionService functionService;

        public ObjectConfigurationParametersService(
            ISchemaService schemaService,
            IWdDbHelper wdDbHelper,
            ISyntaxService syntaxService, 
            IConditionService conditionService,
            IFunctionService functionService)
        {
            this.schemaService = schemaService;
            this.wdDbHelper = wdDbHelper;
            this.syntaxService = syntaxService;
            this.conditionService = conditionService;
            this.functionService = functionService;
        }

        /// <summary>
        /// Works in a fixed order: plain fragments first, then multi-fragment creates, updates and
        /// removes. The local helpers below share the closed-over document, activity, builder DTO
        /// and result list, so later steps can find MultiFragments that earlier steps added to
        /// result.Fragments.
        /// </summary>
        public ObjectConfiguration ProcessObjectConfigurationDtoParameters(FlowDocument document, ActivityBase activity, FlowItemParameterExpressionBuilder expressionBuilderDto)
        {
            ObjectConfiguration result = new ObjectConfiguration
            {
                Fragments = new List<BaseFragment>()
            };

            // fragments.Value
            foreach ((ObjectClassSchema dataDefinition, List<Dictionary<string, FlowItemParameter[]>> attributesDtos) in GetMultiFragmentsValues("fragments"))
            {
                // Each attribute dictionary in the list becomes its own SingleFragment, so a class
                // entry with three value dictionaries adds three fragments that share one
                // DataDefinition.
                foreach (Dictionary<string, FlowItemParameter[]> attributesDto in attributesDtos)
                {
                    result.Fragments.Add(new SingleFragment
                    {
                        DataDefinition = dataDefinition.InternalName,
                        Attributes = ProcessEbAttributes(attributesDto, dataDefinition)
                    });
                }
            }

            // multiFragments.Create
            foreach ((ObjectClassSchema dataDefinition, List<Dictionary<string, FlowItemParameter[]>> attributesDtos) in GetMultiFragmentsValues("multiFragments", "create"))
            {
                string className = dataDefinition.InternalName;
                // This projection is lazy, so ProcessEbAttributes runs, and registers arguments on
                // the activity, only as the loop below enumerates each item.
                IEnumerable<SingleFragment> newFragments = attributesDtos.Select(attributeDto => new SingleFragment 
                {
                    DataDefinition = className,
                    Attributes = ProcessEbAttributes(attributeDto, dataDefinition)
                });

                foreach (SingleFragment newFragment in newFragments)
                {
                    // The ??= creates the AddFragments container only on the first create for a
                    // class. Later creates for the same class append to the same Items list
                    // instead of replacing it.
                    AddMultiFragmentConfiguration(className, multiFragment =>
                        (multiFragment.AddFragments ??= new AddFragments
                            {
                                Items = new List<SingleFragment>()
                            })
                        .Items.Add(newFragment));
                }
            }

            // multiFragments.Update
            foreach ((string className, UpdateRemoveConfiguration filter, IList<BaseAttribute> value) in GetUpdateRemoveConfigurationForKey("update", true))
            {
                // The assignment replaces any earlier UpdateFragments on the same MultiFragment,
                // so when two update entries name one class, only the last one is kept.
                AddMultiFragmentConfiguration(className, multiFragment =>
                {
                    multiFragment.UpdateFragments = new UpdateFragments
                    {
                        Configuration = filter,
                        Attributes = value
                    };
                });
            }

            // multiFragments.Remove
            foreach ((string className, UpdateRemoveConfiguration filter, _) in GetUpdateRemoveConfigurationForKey("delete"))
            {
                // Like updates, a second delete entry for the same class overwrites the
                // RemoveFragments set by the first, and it leaves any AddFragments or
                // UpdateFragments on that MultiFragment untouched.
                AddMultiFragmentConfiguration(className, multiFragment =>
                {
                    multiFragment.RemoveFragments = new RemoveFragments
                    {
                        Configuration = filter,
                    };
                });
            }

            return result;

            // Attributes follow the key enumeration order of the dictionary. Keys whose
            // PrepareDtoAttribute result is null, for example a missing "value" entry, are dropped
            // instead of producing empty attributes.
            IList<BaseAttribute> ProcessEbAttributes(Dictionary<string, FlowItemParameter[]> attributesDto, ObjectClassSchema dataDefinition)
            {
                List<BaseAttribute> attributes = new List<BaseAttribute>();
                attributes.AddRange(attributesDto.Keys
                    .Select(attributeName => this.PrepareDtoAttribute(document, activity, dataDefinition, GetEbValueDto(attributesDto, attributeName), attributeName))
                    .Where(attribute => attribute != null));
                return attributes;
            }

            // Reads one top-level DTO entry and yields pairs of resolved class schema and value
            // dictionaries. For example, an item whose Dto holds "name" with static value "Order"
            // and a "create" list of two builders yields the "Order" schema with two dictionaries.
            // Items that are not builders, lack "name" or the requested valueType key, or have an
            // empty class name are skipped. A missing entry gives an empty sequence.
            IEnumerable<(ObjectClassSchema, List<Dictionary<string, FlowItemParameter[]>>)> GetMultiFragmentsValues(string name, string valueType = "values")
            {
                if (!expressionBuilderDto.Dto.TryGetValue(name, out FlowItemParameter[] parameters))
                {
                    // An absent entry is a normal case, not an error. It lets a document omit
                    // "fragments" or "multiFragments" entirely.
                    return Array.Empty<(ObjectClassSchema, List<Dictionary<string, FlowItemParameter[]>>)>();
                }

                return parameters.OfType<FlowItemParameterExpressionBuilder>()
                    .Select(parameter => parameter.Dto)
                    .Where(dto => dto?.ContainsKey("name") == true && dto.ContainsKey(valueType))
                    .Select(dto => (
                        className: GetEbValueDtoValue(dto, "name")?.StaticValue?.Value?.ToString(),
                        values: dto[valueType].OfType<FlowItemParameterExpressionBuilder>().Select(v => v.Dto).ToList()))
                    .Where(x => !x.className.IsNullOrEmpty())
                    .Select(x => (this.schemaService.GetClass(x.className), x.values));
            }

            // Looks for an existing MultiFragment by exact class name and creates and appends one
            // only when none exists. This keeps at most one MultiFragment per class from this
            // helper. SingleFragments with the same DataDefinition are ignored by the OfType
            // filter.
            void AddMultiFragmentConfiguration(string className, Action<MultiFragment> setupFn)
            {
                MultiFragment multiFragment = result.Fragments.OfType<MultiFragment>().FirstOrDefault(f => f.DataDefinition == className);

                if (multiFragment == null)
                {
                    multiFragment = new MultiFragment
                    {
                        DataDefinition = className
                    };
                    result.Fragments.Add(multiFragment);
                }

                setupFn(multiFragment);
            }

            (string, UpdateRemoveConfiguration, IList<BaseAttribute>)[] GetUpdateRemoveConfigurationForKey(string type, bool requireValue = false)
            {
                // Only the first dictionary of each class's list is used. An entry needs a
                // "filter" key, and for updates also a "value" key. Entries whose filter parses to
                // null are dropped, as are update entries with no value. ToArray evaluates
                // everything once, so schema lookups and argument registration happen before the
                // caller's loop starts.
                return GetMultiFragmentsValues("multiFragments", type)
                    .Select(x => (classInfo: x.Item1, dto: x.Item2.FirstOrDefault()))
                    .Where(x => (x.dto?.ContainsKey("filter") ?? false) && (!requireValue || x.dto.ContainsKey("value")))
                    .Select(x => (
                        className: x.classInfo.InternalName,
                        filter: this.ParseFilterConfiguration(document, GetEbValueDto(x.dto, "filter"), x.classInfo),
                        value: requireValue ? ProcessEbAttributes(GetEbValueDto(x.dto, "value"), x.classInfo) : null))
                    .Where(x => x.filter != null && (!requireValue || x.value != null))
                    .ToArray();
            }
        }

        /// <summary>
        /// Returns null when the source is null, the key is absent, or the key has no
        /// expression-builder parameter. When several parameters share the key, the first builder
        /// wins.
        /// </summary>
        private static FlowItemParameterExpressionBuilder GetEbValue(Dictionary<string, FlowItemParameter[]> source, string propertyName)
            => source?.TryGetValue(propertyName, out FlowItemParameter[] value) == true
                ? value.OfType<FlowItemParameterExpressionBuilder>().FirstOrDefault()
                : null;

        private static ExpressionBuilderValue GetEbValueDtoValue(Dictionary<string, FlowItemParameter[]> source, string propertyName) => GetEbValue(source, propertyName)?.Value;

        private static Dictionary<string, FlowItemParameter[]> GetEbValueDto(Dictionary<string, FlowItemParameter[]> source, string propertyName) => GetEbValue(source, propertyName)?.Dto;

        /// <summary>
        /// Works like GetEbValue but selects the first condition parameter under the key and
        /// returns its condition item, or null.
        /// </summary>
        private static ConditionItem GetEbValueConditionItem(Dictionary<string, FlowItemParameter[]> source, string propertyName) =>
            source?.TryGetValue(propertyName, out FlowItemParameter[] value) == true
                ? value.OfType<FlowItemParameterCondition>().FirstOrDefault()?.Value
                : null;

        [SuppressMessage("ReSharper", "AssignNullToNotNullAttribute")]
        [SuppressMessage("ReSharper", "PossibleNullReferenceException")]
        [SuppressMessage("ReSharper", "HeuristicUnreachableCode")]
        private UpdateRemoveConfiguration ParseFilterConfiguration(FlowDocument document, Dictionary<string, FlowItemParameter[]> filterDto, ObjectClassSchema classInfo)
        {
            // A null filter DTO or a "type" entry with no static value yields null, which makes
            // the caller drop the whole update or delete entry.
            if (filterDto == null || GetEbValueDtoValue(filterDto, "type")?.StaticValue?.Value is not object value)
            {
                return null;
            }
                
            // The value is matched as a string. A non-string type, or a string other than "all",
            // "filter" or "ids", falls through the switch to the final null.
            switch (value as string)
            {
                case "all":
                    return new UpdateRemoveConfiguration
                    {
                        AllObjects = true
                    };
                case "filter":
                    // The condition is passed to the condition service even when
                    // "filterExpression" has no condition parameter and this lookup returns null.
                    ConditionItem condition = GetEbValueConditionItem(filterDto, "filterExpression");
                    string filterExpression = this.conditionService.ToCondition(document, condition);

                    // The built expression carries the class name, the schema entity id and the
                    // condition text as its template, with an empty parameter list.
                    ObjectExpression filter = new ObjectExpression(classInfo.InternalName)
                    {
                        SchemaEntityId = classInfo.Id,
                        ExpressionTemplate = filterExpression,
                        Parameters = new List<ObjectExpressionParameter>()
                    };

                    return new UpdateRemoveConfiguration
                    {
                        Filter = filter
                    };
                case "ids":
                    // The descriptor is fetched once and shared by every reference in the list
                    // below.
                    SchemaObjectDescriptor resultSchemaObject = this.wdDbHelper.GetObjectDescriptor(classInfo.InternalName);

                    // Reads the "ids" entry through the indexer, so that key must be present once
                    // the type is "ids". Values from every builder under it are flattened, and
                    // empty object ids are filtered out. Two builders holding one id each give two
                    // StaticObjectReferences.
                    return new UpdateRemoveConfiguration
                    {
                        ReferencedObjects = filterDto["ids"].OfType<FlowItemParameterExpressionBuilder>()
                            .SelectMany(ids => (ids.Values ?? Array.Empty<ExpressionBuilderValueInfo>()))
                            .Select(v => v.Value.StaticValue.ObjectId)
                            .Where(id => !id.IsEmpty())
                            .Select(id => new StaticObjectReference { Id = id, ResultSchemaObject = resultSchemaObject })
                            .ToList()
                    };
            }

            return null;
        }

        [SuppressMessage("ReSharper", "PossibleNullReferenceException")]
        private BaseAttribute PrepareDtoAttribute(FlowDocument document, ActivityBase activity, ObjectClassSchema dataDefinition, Dictionary<string, FlowItemParameter[]> dto, string attributeName)
        {
            BaseAttribute result;

            // bool.TryParse ignores case, so a "clear" value of "true" or "True" produces a Clear
            // operation without looking at any "value" entry. Any other text, or no clear entry,
            // falls through to normal value handling.
            if (bool.TryParse(GetEbValueDtoValue(dto, "clear")?.Value?.ToString(), out bool shouldPerformClear) && shouldPerformClear)
            {
                result = new SingleAttribute
                {
                    Operation = AttributeOperation.Clear
                };
            }
            else
            {
                // A null here means there is no usable value, and returning null lets
                // ProcessEbAttributes drop the attribute.
                result = GetDtoAttribute(document, activity, dataDefinition, dto, attributeName);

                if (result == null)
                {
                    return null;
                }

                result.Operation = AttributeOperation.Set;
            }

            // The name is set last because both branches build attribute objects that do not carry
            // it yet.
            result.Name = attributeName;
            return result;
        }
        
        [SuppressMessage("ReSharper", "PossibleNullReferenceException")]
        [SuppressMessage("ReSharper", "LocalizableElement")]
        private BaseAttribute GetDtoAttribute(FlowDocument document, ActivityBase activity, ObjectClassSchema dataDefinition, Dictionary<string, FlowItemParameter[]> dto, string attributeName)
        {
            // The attribute schema may be null when the class has no attribute with this name. It
            // is only consulted for the pickup check.
            AttributeSchema attribute = dataDefinition.Attributes.Find(a => a.InternalName == attributeName);

            var valueEb = GetEbValue(dto, "value");
            ExpressionBuilderValue valueEbValue = valueEb?.Value;

            if (valueEbValue == null)
            {
                return null;
            }

            // The checks run in priority order: a template expression parameter first, then a
            // function value, and only after that pickup, relation, static or variable handling.
            if (valueEb is FlowItemParameterExpression expressionValue)
            {
                return GetExpressionAttributeValue(document, activity, expressionValue);
            }

            if (valueEbValue.Function is FunctionValue functionValue)
            {
                return GetFunctionBasedAttribute(activity, functionValue);
            }
            
            StaticValue staticValue = valueEbValue.StaticValue;

            // For pickup attributes, the static enumeration value is resolved against the pickup
            // class, and the relation and argument logic below is skipped.
            if (attribute?.IsPickup == true)
            {
                return new PickupAttribute
                {
                    ObjectReference = wdDbHelper.GetStaticPickupReference(attribute.PickupClass.InternalName, staticValue?.EnumerationValue)
                };
            }
            
            // Relations where the attribute is on the left side are searched first and give the
            // right class. The right-side match, which gives the left class, is used only when no
            // left-side match exists.
            string fragmentClass = dataDefinition.Relations.Find(a => a.AttributeNameLeft == attributeName)?.ClassRight.InternalName ??
                                   dataDefinition.Relations.Find(a => a.AttributeNameRight == attributeName)?.ClassLeft.InternalName;
            
            // A related class plus a static value becomes a direct static reference, resolved
            // through the fragment details of that object id, and no InArgument is added.
            if (fragmentClass != null &&  staticValue != null)
            {
                (Guid staticId, string staticDisplayString) = this.wdDbHelper.GetFragmentDetails(fragmentClass, staticValue.ObjectId);

                return new SingleAttribute
                {
                    ObjectReference = new StaticObjectReference
                    {
                        ResultSchemaObject = this.wdDbHelper.GetObjectDescriptor(fragmentClass),
                        Id = staticId,
                        DisplayString = staticDisplayString
                    }
                };
            }
            
            // The start value is InformationObject when a related class was found and Unknown
            // otherwise. It is combined through Coalesce with the last item's data type and the
            // value's own Type.
            ParameterDataType dataType = (fragmentClass != null ? ParameterDataType.InformationObject : ParameterDataType.Unknown).Coalesce(new ParameterDataType?[] { valueEbValue.Items?.LastOrDefault()?.DataType, valueEbValue.Type });
            
            string value = staticValue?.Value?.ToString();
            string inArgumentName = ArgumentUtils.GenerateName();
            Type inArgumentType = dataType.ToMostSuitableType(false);
            
            // With no static value, the variable name is the expression. Strings are used as they
            // are. Number and date/time types become a Parse call on the argument type. For
            // example, a type named Int32 with value 42 gives Int32.Parse applied to the wrapped
            // "42". Any other type with a static value, such as a related class whose static value
            // was null, throws a TransformationException.
            string expression = value == null
                ? valueEbValue.VariableName
                : dataType switch
                {
                    ParameterDataType.String => value,
                    ParameterDataType.Decimal
                        or ParameterDataType.Integer
                        or ParameterDataType.Real
                        or ParameterDataType.Date
                        or ParameterDataType.DateTime
                        or ParameterDataType.Time
                        or ParameterDataType.Duration => $"{inArgumentType.Name}.Parse({value.WrapWithQuotes()})",
                    _ => throw new TransformationException($"Static value for a fragment value data type {dataType} is not supported")
                };

            InArgument inArgument = ArgumentUtils.CreateInArgument(inArgumentType, expression);

            // Only variable-backed values are wrapped in a VB value. For a static value the
            // variable name is expected to be empty, and the argument stays as created.
            if (!valueEbValue.VariableName.IsNullOrEmpty())
            {
                inArgument = inArgument.WrapWithVbValue(expression);
            }

            // The argument is registered under a newly generated name. The reference's ArgumentKey
            // points back to it, so the two must stay in step.
            activity.InternalArguments.Add(inArgumentName, inArgument);
            return new SingleAttribute
            {
                ObjectReference = new InputVariableObjectReference
                {
                    IsExpression = value != null && dataType != ParameterDataType.String,
                    IsMultiple = false,
                    ArgumentKey = inArgumentName,
                    Expression = expression,
                    ResultSchemaObject = this.wdDbHelper.GetObjectDescriptor(staticValue?.ReferenceTo)
                }
            };
        }

        /// <summary>
        /// Every call generates and registers a new argument on the activity. Calling it twice for
        /// the same function leaves two arguments.
        /// </summary>
        private InputVariableObjectReference GetFunctionObjectReference(ActivityBase activity, FunctionValue function)
        {
            string inArgumentName = ArgumentUtils.GenerateName();
            string expressionText = this.functionService.GetFunctionValue(function, false);

            FlowDataModelItemType returnType = function.Descriptor.ReturnType;
            InArgument inArgument = ArgumentUtils.CreateInArgument(returnType.ToMostSuitableType(), expressionText).WrapWithVbValue(expressionText);

            activity.InternalArguments.Add(inArgumentName, inArgument);

            return new InputVariableObjectReference
            {
                IsExpression = true,
                IsMultiple = returnType.IsMultiple,
                ArgumentKey = inArgumentName,
                Expression = expressionText
            };
        }

        [SuppressMessage("ReSharper", "LocalizableElement")]
        private BaseAttribute GetFunctionBasedAttribute(ActivityBase activity, FunctionValue function)
        {
            return new SingleAttribute
            {
                ObjectReference = this.GetFunctionObjectReference(activity, function)
            };
        }

        /// <summary>
        /// Produces one text per dynamic value, in order. A function value registers its own
        /// argument and is rendered by its return type, and a variable is rendered using the type
        /// declared in the document, which is null if the variable is unknown.
        /// </summary>
        private string[] DynamicValueToStringArray(FlowDocument document, ActivityBase activity, FlowItemParameterExpressionBuilder expressionBuilder)
        {
            IEnumerable<ExpressionBuilderValue> dynamicExpressionBuilder = (expressionBuilder.Values ?? Array.Empty<ExpressionBuilderValueInfo>()).Select(v => v.Value);
            IEnumerable<string> dynamicExpressionBuilderAsStrings = dynamicExpressionBuilder.Select(v =>
                v.Function is {} functionValue
                    ? syntaxService.ToString(GetFunctionObjectReference(activity, functionValue).Expression, functionValue.Descriptor.ReturnType.ToMostSuitableType())
                    : syntaxService.ToString(v.VariableName, document.GetVariable(v.VariableName)?.Type));

            return dynamicExpressionBuilderAsStrings.ToArray();
        }

        private SingleAttribute GetExpressionAttributeValue(FlowDocument document, ActivityBase activity, FlowItemParameterExpression expression)
        {
            string[] dynamicValueTexts = DynamicValueToStringArray(document, activity, expression);

            // The template loses its line breaks and has its VB quotes escaped before it is
            // quoted. This way the result is a single VB string literal that placeholders can be
            // spliced into.
            string expressionText = expression.Template
                .RemoveLineBreaks()
                .EscapeVbQuotes()
                .WrapWithQuotes();
            
            // Placeholder i is built by wrapping the index in braces and then in "##". It is
            // replaced by the i-th dynamic text wrapped in " & " and then quoted, which breaks the
            // literal and concatenates the value. Placeholders with an index past the number of
            // dynamic values stay in the text.
            for (int i = 0; i < dynamicValueTexts.Length; i++)
            {
                expressionText = expressionText?.Replace(i.WrapWithBraces().Wrap("##"), dynamicValueTexts[i].Wrap(" & ").WrapWithQuotes());
            }
            
            // The final expression text is registered as a string argument, and its generated key
            // becomes the ArgumentKey of the nested reference.
            return new SingleAttribute
            {
                ObjectReference = new ResourceDescriptorObjectReference
                {
                    ResourceDescriptor = new ResourceDescriptor
                    {
                        ObjectReference = new InputVariableObjectReference
                        {
                            Expression = expressionText,
                            IsExpression = true,
                            ArgumentKey = activity.InternalArguments.AddArgument<string>(ArgumentUtils.GenerateName(), expressionText)
                        }
                    }
                }
            };
        }
    }
}
