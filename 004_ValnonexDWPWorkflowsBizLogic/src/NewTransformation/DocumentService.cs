/*
 * Turns a flow document received as JSON into a FlowDocument whose actions carry Windows Workflow
 * nodes. Create runs three passes in a fixed order over the same mutable document. First, every
 * flow item is matched to its action descriptor and gets parsed inputs plus generated output
 * parameters and variables. Next, get_object actions are inserted to load the referenced object
 * fields. Last, an ActivityNode is built for each action and the nodes are linked. Each pass
 * depends on the one before it: references read the parsed parameters and their output defaults,
 * and the inserted get_object actions need the final pass to receive their activity nodes.
 */
using System;
using System.Activities;
using System.Activities.Statements;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Valnonex.Common;
using Valnonex.Common.Extensions;
using Valnonex.ComplianceRules.BizLogic;
using Valnonex.DWP.Workflows.BizLogic.Extensions;
using Valnonex.DWP.Workflows.Contracts.DataContracts;
using Valnonex.DWP.Workflows.Contracts.DataContracts.Actions;
using Valnonex.DWP.Workflows.Contracts.Extensions;
using Valnonex.DWP.Workflows.Contracts.NewDocument;
using Valnonex.DWP.Workflows.Contracts.NewDocument.Connections;
using Valnonex.DWP.Workflows.Contracts.NewDocument.Items;
using Valnonex.DWP.Workflows.Contracts.NewDocument.Parameters;
using Valnonex.DWP.Workflows.Contracts.Services;
using Valnonex.DWP.Workflows.Contracts.Xaml.Transformation;
using Valnonex.Persistence.Contracts;
using Valnonex.ServiceRepository.Contracts.DataContracts;
using Valnonex.Workflows.Activities;
using Valnonex.Workflows.Activities.Common.Data;
using Microsoft.VisualBasic.Activities;
using Newtonsoft.Json;

namespace Valnonex.DWP.Workflows.BizLogic.NewTransformation
{
    /// <summary>
    /// Action descriptors are loaded once in the constructor and reused for every document this
    /// instance builds.
    /// </summary>
    internal class DocumentService : IDocumentService
    {
        #region Services

        private readonly IReferenceService _referenceService;
        private readonly ISchemaService _schemaService;
        private readonly IParameterService _parameterService;
        private readonly IConditionService _conditionService;

        #region Constants

        /// <summary>
        /// Horizontal offset that InsertActionAfter adds to the source item's X, so an inserted
        /// action is drawn one activity width to its right.
        /// </summary>
        private const double WorkflowStudioActivityWidth = 90d;

        #endregion
        #endregion
        #region Constructors

        public DocumentService(IFlowActionService flowActionService, IReferenceService referenceService, ISchemaService schemaService, IParameterService parameterService, IConditionService conditionService)
        {
            _referenceService = referenceService;
            _schemaService = schemaService;
            _parameterService = parameterService;
            _conditionService = conditionService;
            // Only the descriptor array is kept. The flow action service is not stored, so later
            // changes to its actions are not seen by this instance.
            _actionDescriptors = flowActionService.GetActions();
        }

        #endregion
        #region Fields

        private readonly FlowActionInfo[] _actionDescriptors;

        #endregion
        #region Logic

        /// <summary>
        /// Mutates the deserialized document in place and returns that same instance.
        /// </summary>
        public FlowDocument Create(string inputJson)
        {
            #region Parsing and adjusting

            FlowDocument flowDocument = JsonConvert.DeserializeObject<FlowDocument>(inputJson);

            IEnumerable<FlowItem> flowItems = flowDocument.GetAllFlowItems();

            foreach (FlowItem flowItem in flowItems)
            {
                // Must run before ProcessReferences, which reads the Parameters and output
                // DefaultValues built here.
                AdjustFlowItem(flowDocument, flowItem);
            }

            #endregion
            #region Reference related processing

            // Must run before AddActivitiesToActions so that the get_object actions inserted here
            // also receive activity nodes.
            ProcessReferences(flowDocument);

            #endregion
            #region Activities

            AddActivitiesToActions(flowDocument);

            #endregion

            return flowDocument;
        }

        /// <summary>
        /// The descriptor is the first one whose TechnicalName equals the item's Name. When none
        /// matches, no outputs are generated, every parameter descriptor stays null and
        /// item.Descriptor becomes null.
        /// </summary>
        private void AdjustFlowItem(FlowDocument document, FlowItem item)
        {
            #region Get descriptor
            FlowActionInfo actionDescriptor = _actionDescriptors.FirstOrDefault(d => d.TechnicalName == item.Name);
            #endregion
            #region Add additional output parameters

            // The check is made against Parameters as they were before the rebuild below. For
            // example, if the descriptor has outputs A and B and Parameters already holds A, only
            // B is generated. A null descriptor yields an empty set.
            IEnumerable<FlowActionPropertyInfo> addedOutputProperties = actionDescriptor?.Properties.Where(property => property.IsOutput && (item.Parameters == null || !Array.Exists(item.Parameters, parameter => parameter.Name == property.TechnicalName)))
                                                                        ?? Array.Empty<FlowActionPropertyInfo>();

            // Parsed raw inputs come first and generated outputs follow. Creating an output can
            // add document variables and, for the approval trigger, a document action.
            item.Parameters = new List<FlowItemParameter>(
                    item.RawInputParameters?.Select(_parameterService.ParseParameter) ?? Array.Empty<FlowItemParameter>()
                ).Concat(
                    addedOutputProperties.Select(property => CreateOutputParameter(document, item, property))
                ).ToArray();

            #endregion
            #region Output parameters
            foreach (var parameter in item.Parameters)
            {
                // Every parameter, generated or parsed, gets the descriptor property with the same
                // name, or null.
                parameter.Descriptor = actionDescriptor?.Properties?.FirstOrDefault(p => p.TechnicalName == parameter.Name);
            }
            #endregion

            item.Descriptor = actionDescriptor;
        }

        /// <summary>
        /// By default the parameter is a non-array Guid with no default value. Named triggers and
        /// compliance-rule contexts also register a document variable whose default expression
        /// reads the trigger's input. Other items take the type and multiplicity from the
        /// descriptor.
        /// </summary>
        private static FlowItemOutputParameter CreateOutputParameter(FlowDocument document, FlowItem item, FlowActionPropertyInfo property)
        {
            string defaultValue = null;

            ParameterDataType dataType = ParameterDataType.Guid;
            bool isArray = false;

            // The same composed name is used for the parameter's VariableName and for any variable
            // registered below.
            string name = VariableService.ComposeName(item.Id, property.TechnicalName);

            switch (item)
            {
                // The variable is registered as a Guid array with default "bookingIds", and an
                // assign action copying bookingIds into it is inserted right after the trigger.
                case FlowTrigger approvalTrigger when approvalTrigger.Name == "approval_trigger":
                    defaultValue = "bookingIds";

                    VariableService.GetOrAddVariable(document, name, dataType, true, defaultValue);

                    isArray = true;

                    //Preassign received values to an array variable
                    InternalAssignFlowAction newAssign = new()
                    {
                        CustomTitle = "Assign Approval Booking IDs",
                        Id = VariableService.ComposeName(approvalTrigger.Id, "preAssign", Guid.NewGuid().ToString()),
                        Value = "bookingIds",
                        To = name,
                        TargetType = typeof(Guid[]),
                    };
                    // Inserted in standard (non-loop) mode on a copy of the actions, which is then
                    // written back as the array. If the trigger is not a FlowAction, IndexOf
                    // returns -1, so the assign lands at index 0.
                    document.Actions = InsertActionAfter(document.Actions.ToList(), document.Trigger, newAssign, false).ToArray();

                    break;
                // A single Guid variable defaulting to the trigger's ServiceBookingID input.
                case FlowTrigger serviceProvisioningTrigger when serviceProvisioningTrigger.Name == "Service Provisioning":
                    defaultValue = "ServiceBookingID";

                    VariableService.GetOrAddVariable(document, name, dataType, false, defaultValue);

                    break;
                // Only the two named properties register variables. Any other property of this
                // trigger keeps a Guid type with no default and no variable.
                case FlowTrigger majorIncidentTrigger when majorIncidentTrigger.Name == "Major Incident Proposal Available":

                    switch (property.TechnicalName)
                    {
                        case nameof(MajorIncidentProposalContexts.ObjectContexts):
                            // Produces the VB-style index expression "ObjectContexts(0).ID", the
                            // ID of the first object context.
                            defaultValue = nameof(MajorIncidentProposalContexts.ObjectContexts) + "(0)." + nameof(ComplianceRuleObjectActionContext.ID);

                            VariableService.GetOrAddVariable(document, name, dataType, false, defaultValue);

                            break;
                        case nameof(MajorIncidentProposalContexts.RelatedTicketsNumber):
                            // The ticket count becomes an Int variable without a default, and the
                            // parameter's DataType is Int too.
                            dataType = ParameterDataType.Int;

                            VariableService.GetOrAddVariable(document, name, dataType);

                            break;
                    }

                    break;
                default:
                    // For compliance-rule object contexts only ObjectContexts gets a variable
                    // (first context's ID). The parameter stays a non-array Guid either way.
                    if (property.TargetObjectType == typeof(ComplianceRuleObjectActionContext).FullName)
                    {
                        if (property.TechnicalName == nameof(ComplianceRuleActionContext.ObjectContexts))
                        {
                            defaultValue = $"{nameof(ComplianceRuleActionContext.ObjectContexts)}(0).{nameof(ComplianceRuleObjectActionContext.ID)}";

                            VariableService.GetOrAddVariable(document, name, dataType, false, defaultValue);
                        }
                    }
                    else
                    {
                        // No variable is registered on this path. Only the parameter's type and
                        // array flag come from the descriptor.
                        dataType = property.DataType;
                        isArray = property.IsMultiple;
                    }

                    break;
            }

            // ProcessReferences later uses DefaultValue, DataType and IsArray from this object to
            // pick a get_object target id.
            return new FlowItemOutputParameter
            {
                Name = property.TechnicalName,
                DataType = dataType,
                DefaultValue = defaultValue,
                VariableName = name,
                IsArray = isArray,
            };
        }

        /// <summary>
        /// The first pass builds an ActivityNode for each action in a snapshot list. The second
        /// pass links nodes and reads targets' ActivityNodes, so every node must exist before
        /// linking starts.
        /// </summary>
        private void AddActivitiesToActions(FlowDocument document)
        {
            // The snapshot keeps the loop stable while AddForEachAction adds an Assign action to
            // the document. That action already carries its node and is linked in the second pass.
            List<FlowAction> flowActions = document.Actions.ToList();

            foreach (FlowAction action in flowActions)
            {
                switch (action)
                {
                    // Internal get-object actions become a FlowStep around a GetSingleRecordData
                    // activity.
                    case InternalGetObjectFlowAction internalGetObjectAction:
                        action.ActivityNode = new FlowStep
                        {
                            Action = CreateGetSingleRecordActivity(document, internalGetObjectAction),
                        };
                        continue;
                    case InternalAssignFlowAction internalAssignAction:
                        // Typed as Guid[] regardless of the action's TargetType. The target
                        // variable is fetched or created as a Guid array, and the value is a VB
                        // expression such as "bookingIds".
                        var transformAssign = new Assign
                        {
                            DisplayName = DisplayName(action),
                            To = new OutArgument<Guid[]>(VariableService.GetOrAddVariable(
                                    document,
                                    internalAssignAction.To,
                                    ParameterDataType.Guid,
                                    true
                                ).XamlVariable),
                            Value = new InArgument<Guid[]>
                            {
                                Expression = new VisualBasicValue<Guid[]>(internalAssignAction.Value),
                            },
                        };

                        action.ActivityNode = new FlowStep
                        {
                            Action = transformAssign,
                        };

                        continue;
                }

                switch (action.Name)
                {
                    // Merge actions are left without an ActivityNode.
                    case "Merge Action":
                        continue;
                    case "loop":
                        // Builds a ForEach node and adds an Assign action for the loop item.
                        AddForEachAction(document, flowActions, action);
                        continue;
                }

                // Actions whose descriptor is not an ActivityActionInfo, or has no activity type,
                // get no node.
                Type activityType = (action.Descriptor as ActivityActionInfo)?.ActivityType;

                if (activityType == null)
                {
                    continue;
                }

                string displayName = DisplayName(action);

                if (activityType == typeof(FlowDecision))
                {
                    // Uses the value of the first condition parameter, or null if there is none.
                    string conditionText = _conditionService.ToCondition(
                        document,
                        action.Parameters.OfType<FlowItemParameterCondition>().FirstOrDefault()?.Value
                    );

                    action.ActivityNode = new FlowDecision
                    {
                        DisplayName = displayName,
                        Condition = new VisualBasicValue<bool>(conditionText),
                    };

                    continue;
                }

                // The type needs a public parameterless constructor and must derive from Activity.
                // Otherwise the cast yields null and the next line throws.
                var activity = Activator.CreateInstance(activityType) as Activity;

                activity.DisplayName = displayName;

                // Binds the action's parameters to the new activity's arguments.
                _parameterService.MapPropertiesToParameters(document, action, activity);

                action.ActivityNode = new FlowStep
                {
                    Action = activity,
                };
            }

            // This iterates document.Actions rather than the snapshot, so the Assign actions added
            // by AddForEachAction get linked too.
            foreach (FlowAction action in document.Actions)
            {
                switch (action.ActivityNode)
                {
                    case FlowStep step:
                        // Steps follow the Default connection.
                        step.Next = GetNextNode(action);
                        break;
                    case FlowDecision decision:
                        // Decisions follow their True and False connections separately.
                        decision.True = GetNextNode(action, FlowItemConnectionType.True);
                        decision.False = GetNextNode(action, FlowItemConnectionType.False);
                        break;
                }
            }

            #region Local Functions

            // Creates a ForEach of the loop variable's element type. The first action of its
            // LoopStart branch becomes a generated Assign, which copies the ForEach's LoopItem
            // into a per-loop variable for downstream actions to read.
            static void AddForEachAction(FlowDocument document, List<FlowAction> actions, FlowAction action)
            {
                #region Configure ForEach activity
                // LoopItems must be an expression-builder parameter that names an existing
                // document variable. Otherwise a PandoraException is thrown.
                FlowItemParameter loopItemsParameter = Array.Find(action.Parameters, p => p.Name == "LoopItems");

                FlowVariable loopParameter = loopItemsParameter is FlowItemParameterExpressionBuilder loopItemsValue
                                             && document.Variables.Find(v => v.Name == loopItemsValue.Value?.VariableName) is FlowVariable variable
                    ? variable
                    : throw new PandoraException("LoopItems input not found");

                // The loop variable's Type must be an array. For example, Guid[] gives Guid and so
                // ForEach<Guid>.
                Type loopItemType = loopParameter.Type.GetElementType();

                Type forEachActivityType = typeof(ForEach<>).MakeGenericType(loopItemType);

                var forEachActivity = (Activity)Activator.CreateInstance(forEachActivityType);

                // Set through reflection because the ForEach type is only known at run time. The
                // display name is the action Id, not its title.
                var displayNameProperty = forEachActivityType.GetProperty(nameof(Activity.DisplayName));

                displayNameProperty?.SetValue(forEachActivity, action.Id);

                // Named from the loop action's Id plus "LoopItem". ProcessReferences uses the same
                // name for sources connected through a loop. SetType forces the element type even
                // when the variable already existed.
                FlowVariable loopItemVariable = VariableService.GetOrAddVariable(document, VariableService.ComposeName(action.Id, "LoopItem"), loopItemType);

                VariableService.SetType(loopItemVariable, loopItemType);

                // Reads the expression "LoopItem" and writes it into the per-loop variable.
                Assign loopItemAssignActivity = new()
                {
                    Value = ArgumentUtils.CreateInArgument(loopItemType).WrapWithVbValue("LoopItem"),
                    To = ArgumentUtils.CreateOutArgument(loopItemType).WrapWithVbReference(loopItemVariable.Name),
                    DisplayName = "Assign LoopItem argument to " + loopItemVariable.Name,
                };

                // Get next action
                FlowAction nextLoopAction = actions.Find(a => a.Id == action.Connections.LoopStart.FirstOrDefault()?.Target);

                // Create assign action as the next flow item of the For Each action. This action is saving the output of the loop
                // to the original variable of the loop
                FlowAction assignFlowAction = new()
                {
                    Name = "Assign",
                    ActivityNode = new FlowStep() { Action = loopItemAssignActivity },
                    CustomTitle = loopItemAssignActivity.DisplayName,
                    Id = $"Assign{Guid.NewGuid():N}",
                    Connections = new FlowItemConnections()
                    {
                        // Input for assigment should be the loop item brunch
                        Previous = new[]
                        {
                            new FlowItemConnection()
                            {
                                // Together with the LoopStart rewrite below, loop L whose branch
                                // started at A becomes L → Assign → A. LoopStart must have at
                                // least one entry, because index 0 is written.
                                Type = FlowItemConnectionType.LoopItem,
                                Target = action.Id,
                            },
                        },
                    },
                };
                // The extisting loop brunch is pointing at the new assign action instead of the next action
                action.Connections.LoopStart[0].Target = assignFlowAction.Id;

                // Replace old input of next action to assign action.
                if (nextLoopAction != null)
                {
                    // Assign action ("For Each" brunch) is pointing at the next action (from "For Each" action)
                    assignFlowAction.Connections.Next = new[]
                    {
                        new FlowItemConnection()
                        {
                            // The Assign hands control on to the action that the loop branch first
                            // targeted.
                            Type = FlowItemConnectionType.Input,
                            Target = nextLoopAction.Id,
                        },
                    };
                    // Next action's input set to assign action
                    nextLoopAction.Connections.Previous = new[]
                    {
                        new FlowItemConnection()
                        {
                            // The whole Previous array of that action is replaced, so it now lists
                            // only the Assign.
                            Type = FlowItemConnectionType.Default,
                            Target = assignFlowAction.Id,
                        },
                    };
                }

                // Adding it to the document lets the linking pass set its FlowStep.Next. It is not
                // in the snapshot, so its node is not rebuilt.
                document.AddAction(assignFlowAction, action);

                var enumerableType = typeof(IEnumerable<>).MakeGenericType(loopItemType);

                // Binds Values as an InArgument<IEnumerable<T>> whose VB value is the loop
                // variable's name.
                InArgument loopVariable = ((InArgument)Activator.CreateInstance(typeof(InArgument<>).MakeGenericType(enumerableType))).WrapWithVbValue(loopParameter.Name);

                forEachActivityType
                    .GetProperty(nameof(ForEach<IEnumerable>.Values))
                    ?.SetValue(forEachActivity, loopVariable)
                    ;
                #endregion

                // Replaces any node; the ForEach is wrapped in a FlowStep like the other
                // activities.
                action.ActivityNode = new FlowStep
                {
                    Action = forEachActivity,
                };
            }

            // Returns null when there is no next action or that action has no node, such as a
            // merge action.
            FlowNode GetNextNode(FlowAction action, FlowItemConnectionType? connectionType = FlowItemConnectionType.Default)
            {
                return document.GetNextAction(action, connectionType)?.ActivityNode;
            }

            #endregion Local Functions
        }

        #region GetSingleRecord & Get Fields
        /// <summary>
        /// Builds a query for one record of the named schema class, matching on the target id, and
        /// declares an output argument for each requested attribute, bound to its result variable.
        /// </summary>
        private GetSingleRecordData CreateGetSingleRecordActivity(FlowDocument document, InternalGetObjectFlowAction action)
        {
            // When the target is not a variable, a composed TargetId variable is used.
            // ProcessReferences pre-registers that variable with the default target expression.
            string targetIdVariableName = action.TargetIdIsVariable ? action.TargetIdExpression : VariableService.ComposeName(action.Id, "TargetId");

            // An unknown schema name raises a PandoraException.
            ObjectClassSchema schema = _schemaService.GetClass(action.SchemaObjectName) ?? throw new PandoraException("Invalid schema name");

            // A missing record is ignored. Schemas used in other types also match on
            // [Expression-ObjectID], so either id column can satisfy @TargetId.
            var activity = new GetSingleRecordData
            {
                SchemaObjectName = action.SchemaObjectName,
                DisplayName = action.CustomTitle ?? $"Get {action.SchemaObjectName}",
                IgnoreMissingRecord = true,
                WhereExpression = new ObjectExpression
                {
                    SchemaEntityId = schema.Id,
                    ExpressionTemplate = schema.UsedInTypes?.Length > 0
                        ? $"{nameof(FlowObject.ID)} = @TargetId or [Expression-ObjectID] = @TargetId"
                        : $"{nameof(FlowObject.ID)} = @TargetId",
                    ParametersPrefix = "WhereExpression",
                    Parameters = new List<ObjectExpressionParameter>(1)
                    {
                        new() { Name = "TargetId", VariableName = targetIdVariableName, VariableType = typeof(Guid), IsExpression = true },
                    },
                },
            };

            // There should only one parameter for this expression
            FlowVariable targetGuidVariable = VariableService.GetOrAddVariable(document, targetIdVariableName, ParameterDataType.Guid);

            // For example, "WhereExpression" + "TargetId" gives the key "WhereExpressionTargetId".
            string inArgumentKey = activity.WhereExpression.ParametersPrefix + activity.WhereExpression.Parameters[0].Name;

            // A variable target binds its XamlVariable directly. Otherwise the argument is a VB
            // value naming the composed TargetId variable.
            activity.InternalArguments[inArgumentKey] = action.TargetIdIsVariable
                ? new InArgument<Guid>(targetGuidVariable.XamlVariable)
                : new InArgument<Guid>().WrapWithVbValue(targetIdVariableName);

            IEnumerable<ObjectAttributeReference> attributeReferences;

            // With no requested fields, only the identifier is read. Pickup classes use "Value" as
            // an Int and others use "Id" as a Guid, both stored in a composed
            // ObjectAttributeReferences variable.
            if (action.Fields.Count == 0)
            {
                string resultVariableName = VariableService.ComposeName(action.Id, "ObjectAttributeReferences");

                ObjectAttributeReference idProperty = schema.IsPickup == true
                    ? new ObjectAttributeReference
                    {
                        Expression = "Value",
                        ResultType = typeof(int),
                        ResultVariableName = VariableService.GetOrAddVariable(
                                document,
                                resultVariableName,
                                ParameterDataType.Int
                            ).Name,
                    }
                    : new ObjectAttributeReference
                    {
                        Expression = "Id",
                        ResultType = typeof(Guid),
                        ResultVariableName = VariableService.GetOrAddVariable(
                                document,
                                resultVariableName,
                                ParameterDataType.Guid
                            ).Name,
                    };

                attributeReferences = new[] { idProperty };
            }
            else
            {
                // Fields with empty expressions, or expressions already in Outputs, are skipped,
                // and duplicates keep their first field. For example, fields "Name", "Name" and ""
                // give one reference.
                attributeReferences =
                action.Fields
                    .Where(f => !f.Expression.IsNullOrEmpty() && !activity.Outputs.ContainsKey(f.Expression))
                    .DistinctBy(f => f.Expression)
                    .Select(f => new ObjectAttributeReference
                    {
                        Expression = f.Expression,
                        ResultType = f.ValueType.ToMostSuitableType(),
                        ResultVariableName = f.VariableName,
                    })
                    ;
            }

            // Each reference adds an output keyed by its expression. Dictionary Add rejects
            // duplicate keys, which the filtering above prevents.
            foreach (var reference in attributeReferences)
            {
                activity.ObjectAttributeReferences.Add(reference);
                activity.Outputs.Add(reference.Expression, ArgumentUtils.CreateOutArgument(reference.ResultType).WrapWithVbReference(reference.ResultVariableName));
            }

            return activity;
        }
        #endregion

        #region References

        /// <summary>
        /// Gathers the references found in every action parameter and groups them by source action.
        /// For each group it inserts a get_object action after the source to load the referenced
        /// fields, then fills the references' source properties.
        /// </summary>
        private void ProcessReferences(FlowDocument document)
        {
            #region Adding additional get_object activities and connections

            IGrouping<string, InternalReferenceDescriptor>[] referencesGroupedByAction = document.Actions.SelectMany(a => a.Parameters ?? Array.Empty<FlowItemParameter>())
                .Select(_referenceService.GetReferences)
                .SelectMany(x => x)
                .GroupBy(x => x.SourceActionId)
                .ToArray()
                ;

            // With no references, Actions is left untouched.
            if (referencesGroupedByAction.Length == 0)
            {
                return;
            }

            // Working list for insertions, written back to the document at the end.
            var actionsAndTrigger = new List<FlowAction>(document.Actions);

            foreach (var reference in referencesGroupedByAction)
            {
                var updatedReferences = _referenceService.EnrichActionReferences(document, reference.ToList());

                // An id that matches no action falls back to the trigger.
                FlowItem sourceAction = (FlowItem)actionsAndTrigger.Find(a => a.Id == reference.Key) ?? document.Trigger;

                // The schema comes from the first non-empty SourceDataDefinition. If there is
                // none, no get_object is added, but source properties are still filled below.
                string schemaName = updatedReferences
                    .Select(a => a.Source.SourceDataDefinition)
                    .FirstOrDefault(x => !x.IsNullOrEmpty());

                if (schemaName != null)
                {
                    string targetId = null;
                    bool targetIdIsVariable = false;

                    //If connection is set as LoopItem, override with its loop item object
                    bool isLoopItemConnection = sourceAction.Connections?.LoopStart?.Length == 1;

                    // Exactly one LoopStart connection marks a loop source. The target becomes
                    // that loop's LoopItem variable, named as in AddForEachAction.
                    if (isLoopItemConnection)
                    {
                        targetIdIsVariable = true;
                        targetId = VariableService.ComposeName(sourceAction.Id, "LoopItem");
                    }
                    else if (sourceAction is InternalGetObjectFlowAction internalGetObject)
                    {
                        // A get-object source supplies its own TargetIdExpression, and
                        // targetIdIsVariable stays false.
                        targetId = internalGetObject.TargetIdExpression;
                    }
                    else
                    {
                        List<FlowItemOutputParameter> parameters = sourceAction.Parameters
                            .OfType<FlowItemOutputParameter>()
                            .Where(p => p.Direction == Direction.Output)
                            .ToList();

                        // The first output with a default wins. For example, the approval
                        // trigger's Guid array "bookingIds" becomes "bookingIds(0)", its first
                        // element.
                        FlowItemOutputParameter idParameter = parameters.FirstOrDefault(p => !p.DefaultValue.IsNullOrEmpty());

                        if (idParameter != null)
                        {
                            targetId = idParameter.DefaultValue;

                            if (idParameter.IsArray && idParameter.DataType == ParameterDataType.Guid)
                            {
                                targetId += "(0)";
                            }
                        }
                        else
                        {
                            // Otherwise the first ObjectId output that has a variable name is used
                            // as a variable target. If none exists, targetId stays null.
                            FlowItemOutputParameter idVariable = parameters.FirstOrDefault(p => !p.VariableName.IsNullOrEmpty() && p.DataType == ParameterDataType.ObjectId);

                            if (idVariable != null)
                            {
                                targetId = idVariable.VariableName;
                                targetIdIsVariable = true;
                            }
                        }
                    }

                    // Grouping by source gives one get_object per source action, with an Id
                    // derived from that source's Id.
                    var getObject = new InternalGetObjectFlowAction
                    {
                        Name = "get_object",
                        CustomTitle = "Get more details from " + reference.Key,
                        Id = "get_object_internal_" + reference.Key,
                        Fields = updatedReferences,

                        SchemaObjectName = schemaName,
                        TargetIdExpression = targetId,
                        TargetIdIsVariable = targetIdIsVariable,
                    };

                    // Loop targets already use the LoopItem variable, so only other targets get a
                    // TargetId variable, with a default expression when the target is not a
                    // variable.
                    if (!isLoopItemConnection)
                    {
                        VariableService.GetOrAddVariable(document, VariableService.ComposeName(getObject.Id, "TargetId"), ParameterDataType.Guid, isArray: false, defaultValueExpression: targetIdIsVariable ? null : getObject.TargetIdExpression);
                    }

                    // The adjustment pass in Create has already run, so the new action is given
                    // its descriptor and parameters here.
                    AdjustFlowItem(document, getObject);

                    // The list is modified in place and the return value is not needed. In loop
                    // mode the get_object becomes the first step of the loop branch.
                    InsertActionAfter(actionsAndTrigger, sourceAction, getObject, isLoopItemConnection);
                }

                // Runs for every reference in the group, whether or not a get_object was added.
                updatedReferences.ForEach(r => r.FillSourceProperties());
            }

            document.Actions = actionsAndTrigger.ToArray();
            #endregion
        }

        #endregion
        #endregion
        #region Helpers

        /// <summary>
        /// Puts newAction right after sourceItem in the list and in the flow, rewiring connections.
        /// Loop mode threads it into the source's LoopStart branch; standard mode threads it into
        /// the source's Next chain.
        /// </summary>
        private static List<FlowAction> InsertActionAfter(List<FlowAction> actions, FlowItem sourceItem, FlowAction newAction, bool sourceIsLoop)
        {
            if (sourceIsLoop)
            {
                #region Rewire connections if inserting into LoopStart connections
                //Rewire other sources pointed to loop item to instead point to the new action
                foreach (FlowItemConnection connectionToLoop in actions.SelectMany(a => a.Connections.Previous.Where(c => c.Target == sourceItem.Id && c.Type == FlowItemConnectionType.LoopItem)))
                {
                    //Redirect connection to the new action
                    connectionToLoop.Target = newAction.Id;
                    // Connections that pointed at the loop through its LoopItem branch now point
                    // at the new action as Default.
                    connectionToLoop.Type = FlowItemConnectionType.Default;
                }
                newAction.Connections.Previous = new[] { new FlowItemConnection() { Type = FlowItemConnectionType.LoopItem, Target = sourceItem.Id } };
                // The new action takes over the loop branch's former targets. ToArray copies the
                // array but shares the connection objects, so the retyping below changes those
                // same objects.
                newAction.Connections.Next = sourceItem.Connections.LoopStart.ToArray();
                foreach (FlowItemConnection flowItemConnection in newAction.Connections.Next)
                {
                    flowItemConnection.Type = FlowItemConnectionType.Input;
                }
                // The loop branch now starts only at the new action.
                sourceItem.Connections.LoopStart = new[] { new FlowItemConnection() { Type = FlowItemConnectionType.Input, Target = newAction.Id } };
                #endregion
            }
            else
            {
                #region Rewire connections if inserting standard insert
                //Rewire other sources pointed to target item to instead point to the new action
                foreach (FlowItemConnection connectionToTarget in actions.SelectMany(a => a.Connections.Previous.Where(c => c.Target == sourceItem.Id)))
                {
                    //Redirect connection to the new action
                    connectionToTarget.Target = newAction.Id;
                    // Every Previous connection pointing at the source, of any type, is moved to
                    // the new action. For example, B.Previous → A becomes B.Previous → New.
                    connectionToTarget.Type = FlowItemConnectionType.Default;
                }

                newAction.Connections.Previous = new[] { new FlowItemConnection() { Type = FlowItemConnectionType.Default, Target = sourceItem.Id } };
                // The new action inherits the source's outgoing connections, and the source then
                // leads only to it.
                newAction.Connections.Next = sourceItem.Connections.Next.ToArray();
                sourceItem.Connections.Next = new[] { new FlowItemConnection() { Type = FlowItemConnectionType.Input, Target = newAction.Id } };
                #endregion
            }

            //Reposition the flow item so that it will display beside the original
            actions.Insert(actions.IndexOf(sourceItem as FlowAction) + 1, newAction);
            // For example, a source at X = 200 places the new action at X = 290 on the same Y.
            newAction.X = sourceItem.X + WorkflowStudioActivityWidth;
            newAction.Y = sourceItem.Y;

            return actions;
        }

        #endregion
        #region Workarounds

        /// <summary>
        /// Uses CustomTitle unless it is null or empty, otherwise the action Name.
        /// </summary>
        internal static string DisplayName(FlowAction action) => action.CustomTitle.IsNullOrEmpty() ? action.Name : action.CustomTitle;

        #endregion
    }
}
