/*
 * Keeps the catalogue of flow actions. It loads actions from the repository, caches them together
 * with their translations and a map of property editors, and returns localized copies.
 * AnalyseImplementation looks at an action's implementation: a binary activity, a released XAML
 * workflow or a PowerShell script. It turns that implementation's arguments into property
 * descriptions with data types and editors. GetEntityName works out which entity a property value
 * refers to, using a trigger's schema service or a sibling property. Each cache is optional.
 * Reloading the actions list clears the translation entries so they are fetched again, and
 * ClearCache drops both.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Reflection;
using Valnonex.Common;
using Valnonex.Common.Collections;
using Valnonex.DWP.Workflows.BizLogic.Components;
using Valnonex.DWP.Workflows.BizLogic.Extensions;
using Valnonex.DWP.Workflows.BizLogic.Schema.Properties;
using Valnonex.DWP.Workflows.Contracts;
using Valnonex.DWP.Workflows.Contracts.DataContracts.Actions;
using Valnonex.DWP.Workflows.Contracts.Document;
using Valnonex.DWP.Workflows.Contracts.Persistence;
using Valnonex.DWP.Workflows.Contracts.Services;
using Valnonex.DWP.Workflows.Contracts.Transformation.Placeholders;
using Valnonex.DWP.Workflows.Contracts.Transformation.ValueTypes;
using Valnonex.DWP.Workflows.Contracts.Xaml.Transformation;
using Valnonex.Hosting.Contracts;
using Valnonex.Pandora.Contracts;
using Valnonex.Pandora.Contracts.Internationalization;
using Valnonex.Persistence.Contracts;
using Valnonex.ServiceRepository.Contracts.DataContracts;
using Valnonex.ServiceRepository.Contracts.ServiceContracts;

namespace Valnonex.DWP.Workflows.BizLogic
{
    /// <summary>
    /// Provides methods to work with flow action repository
    /// </summary>
    public class FlowActionService : BaseLocalizableService, IFlowActionService
    {
        private readonly IBinaryComponentService _binaryComponent;
        private readonly IXamlComponentService _xamlComponent;
        private readonly IDependencyResolver _resolver;
        private readonly ITriggerSchemaServiceProvider _triggerSchemaServiceProvider;
        private readonly IFlowActionRepository _actionRepository;
        private readonly IEntityDataService _entityDataService;
        private readonly ISchemaService _schemaService;

        /// <summary>
        /// Remembers, for each entity name, whether the schema service reported that type as
        /// existing. IsEntityCi fills it, and ClearCache does not touch it.
        /// </summary>
        private readonly Lazy<Dictionary<string, bool>> _entityTypeMapping = new Lazy<Dictionary<string, bool>>();
        
        /// <summary>Initializes new instance of <see cref="FlowActionService"/></summary>
        public FlowActionService(
            IBinaryComponentService binaryComponent,
            IXamlComponentService xamlComponent,
            IFlowActionRepository actionRepository,
            ICacheProvider cacheProvider,
            IEntityDataService entityDataService,
            IDependencyResolver resolver)
        {
            // The resolver is kept so that GetActions can open an invariant culture scope. The
            // schema service and the trigger schema provider are also taken from it rather than
            // passed in.
            _resolver = resolver;

            _binaryComponent = binaryComponent;
            _xamlComponent = xamlComponent;
            _actionRepository = actionRepository;
            _entityDataService = entityDataService;

            _schemaService = resolver.Get<ISchemaService>();

            // With a null cacheProvider all three caches stay null, and every getter below falls
            // back to calling its loader directly each time.
            _actionsCache = cacheProvider?.Create<string, FlowActionInfo[]>("FlowActionsCache");
            _actionsLocalizationCache = cacheProvider?.Create<string, Dictionary<Guid, LocalizationDataAttribute[]>>("FlowActionsLocalizationCache");
            _actionDesigners = cacheProvider?.Create<string, Dictionary<FlowActionPropertyEditorType, string>>("FlowActionDesignersCache");

            _triggerSchemaServiceProvider = _resolver.Get<ITriggerSchemaServiceProvider>();
        }

        /// <inheritdoc />
        public WorkflowComponentPropertyInfo[] GetExecutionComponentProperties(Guid? wfActivityFragmentId, Guid? xamlWorkflowFragmentId)
        {
            // Getting info about action execution
            if (wfActivityFragmentId != null)
            {
                // The binary activity wins: when both ids are given, the XAML fragment id is
                // ignored.
                return _binaryComponent.GetComponentProperties(wfActivityFragmentId.Value);
            }

            if (xamlWorkflowFragmentId != null)
            {
                return _xamlComponent.GetArguments(xamlWorkflowFragmentId.Value);
            }

            // Neither implementation id was supplied, so there is nothing to describe.
            return null;
        }

        /// <inheritdoc />
        
        public FlowActionImplementationInfo AnalyseImplementation(FlowActionImplementationMethod method)
        {
            // automationInfo is set directly only by the PowerShell branch. For activities and
            // XAML workflows it is built further down from the collected arguments.
            FlowActionImplementationInfo automationInfo = null;
            WorkflowComponentPropertyInfo[] arguments = null;
            bool isWorkflowFlow = false;

            // Getting info about action execution
            if (method.WorkflowActivity != null && method.WorkflowActivity != Guid.Empty)
            {
                // The branches are tried in order: activity, XAML workflow, then script. A
                // Guid.Empty id counts as absent, so the next branch is tried.
                arguments = _binaryComponent.GetComponentProperties(method.WorkflowActivity.Value);
            }
            else if (method.XamlWorkflow != null && method.XamlWorkflow != Guid.Empty)
            {
                isWorkflowFlow = true;
                // The method holds the workflow id, but arguments are read from its released
                // version's fragment. An unreleased workflow throws instead of returning null.
                var fragmentId =  _actionRepository.GetXamlWorkflowReleasedVersionId(method.XamlWorkflow.Value);
                if (fragmentId == null)
                {
                    throw new PandoraException("Specified XAML Workflow is not released.");
                }

                arguments = _xamlComponent.GetArguments(fragmentId.Value);
            }
            else if (!method.PowershellScript.IsNullOrEmpty())
            {
                automationInfo = FlowActionImplementationHelper.AnalysePowershellScript(method.PowershellScript);
            }
            else
            {
                // No usable implementation was specified at all.
                return null;
            }

            if (arguments != null)
            {
                // Each argument becomes one property. Out and InOut directions are both treated as
                // outputs.
                var properties = arguments.Select(p =>
                {
                    var property = new FlowActionImplementationPropertyInfo
                    {
                        Name = p.Name,
                        Title = p.DisplayString,
                        IsOutput = p.Direction == ArgumentDirection.Out || p.Direction == ArgumentDirection.InOut
                    };

                    // Detecting variable type upon C# xaml type name
                    FlowActionImplementationHelper.SetFlowActionPropertyDataType(Type.GetType(p.TypeName), p.TypeName, property);

                    // Type.GetType returns null for a type name it cannot load, so the helper also
                    // receives the raw name to work from.
                    switch (property.DataType)
                    {
                        // Fixing data types upon parameter name.
                        case ParameterDataType.Object:
                            // Generic object arguments with these names are retyped as CI
                            // references. For example, "bookingIds" gets entity
                            // SVCServiceBookingType and title "Service Bookings", while
                            // "ServiceBookingID" gets the same entity with the singular title.
                            // "ObjectIds" becomes Ci with no entity name.
                            switch (property.Name)
                            {
                                case "bookingIds":
                                case "ServiceBookingID":
                                    property.DataType = ParameterDataType.Ci;
                                    property.EntityName = "SVCServiceBookingType";
                                    property.Title = property.Name == "bookingIds" ? "Service Bookings" : "Service Booking";
                                    break;
                                case "ChangeObjectId":
                                    property.DataType = ParameterDataType.Ci;
                                    property.EntityName = "SVMChangeRequestType";
                                    property.Title = "Change Request";
                                    break;
                                case "ObjectIds":
                                    property.DataType = ParameterDataType.Ci;
                                    property.Title = "Objects";
                                    break;
                            }
                            break;

                        case ParameterDataType.ObjectCollection:
                            if (property.OriginalDataType != null)
                            {
                                // An object collection whose original type name contains
                                // ObjectActionContext[] becomes a multi-valued CI list titled
                                // "Objects".
                                if (property.OriginalDataType.Contains("ObjectActionContext[]"))
                                {
                                    property.DataType = ParameterDataType.Ci;
                                    property.IsMultiple = true;
                                    property.Title = "Objects";
                                }
                            }
                            break;
                    }

                    // Setting default title if none
                    if (property.Title.IsNullOrEmpty())
                    {
                        // Arguments without a display string and not renamed above fall back to
                        // their technical name.
                        property.Title = property.Name;
                    }

                    return property;
                }).ToList();

                // #MAN-193912 - Adding external action flow postprocessing
                if (isWorkflowFlow)
                {
                    // XAML workflows get four extra properties. Two are static inputs, "do not
                    // wait" and "ignore failure", and two are outputs that report failure. All
                    // four are marked SkipAutoAdding. The editors set here are recomputed from
                    // DataType below, giving the same values.
                    properties.AddRange(new[]
                    {
                        new FlowActionImplementationPropertyInfo
                        {
                            Name = "NotWaitResult",
                            Title = "Do not wait",
                            IsOutput = false,
                            SkipAutoAdding = true,
                            DataType = ParameterDataType.Bool,
                            Editor = FlowActionPropertyEditorType.Check,
                            OnlyStatic = true
                        },
                        new FlowActionImplementationPropertyInfo
                        {
                            Name = "IgnoreFailure",
                            Title = "Ignore Failure",
                            IsOutput = false,
                            SkipAutoAdding = true,
                            DataType = ParameterDataType.Bool,
                            Editor = FlowActionPropertyEditorType.Check,
                            OnlyStatic = true
                        },
                        new FlowActionImplementationPropertyInfo
                        {
                            Name = "ErrorMessage",
                            Title = "Error Message",
                            IsOutput = true,
                            SkipAutoAdding = true,
                            DataType = ParameterDataType.Text,
                            Editor = FlowActionPropertyEditorType.TextArea
                        },
                        new FlowActionImplementationPropertyInfo
                        {
                            Name = "IsFailed",
                            Title = "Failed",
                            IsOutput = true,
                            SkipAutoAdding = true,
                            DataType = ParameterDataType.Bool,
                            Editor = FlowActionPropertyEditorType.Check
                        }
                    });
                }

                automationInfo = new FlowActionImplementationInfo
                {
                    Properties = properties.ToArray()
                };
            }

            // Reached when the component returned no arguments or the script analysis produced
            // nothing.
            if (automationInfo == null)
            {
                return null;
            }

            // Defining action editors
            foreach (var property in automationInfo.Properties)
            {
                // The editor is derived from DataType for every property, overwriting any editor
                // already set, including on script results. Types not listed, such as Object, use
                // the generic Property editor.
                property.Editor = property.DataType switch
                {
                    ParameterDataType.Text => FlowActionPropertyEditorType.TextArea,
                    ParameterDataType.Bool or ParameterDataType.NullableBool => FlowActionPropertyEditorType.Check,
                    ParameterDataType.Enumeration => FlowActionPropertyEditorType.Enumeration,
                    ParameterDataType.Integer => FlowActionPropertyEditorType.Number,
                    ParameterDataType.Long => FlowActionPropertyEditorType.Number,
                    ParameterDataType.Decimal => FlowActionPropertyEditorType.Number,
                    ParameterDataType.Ci => FlowActionPropertyEditorType.Ci,
                    ParameterDataType.PropertyProvider => FlowActionPropertyEditorType.PropertyProvider,
                    _ => FlowActionPropertyEditorType.Property,
                };
            }

            return automationInfo;
        }

        /// <inheritdoc />
        [SuppressMessage("ReSharper", "PossibleMultipleEnumeration")]
        public FlowActionInfo[] GetActions(bool localizeActions = true, bool includeHidden = true)
        {
            FlowActionInfo[] actions;
            // The scope is disposed at the end of the using block, so loading runs under the
            // invariant culture while localization below runs outside it.
            using (_resolver.Get<IInvariantCultureContext>())
            {
                // Union drops duplicates by the objects' equality and keeps the repository's
                // instance ahead of the built-in one.
                actions = GetAllActions().Union(GetDefaultActions(includeHidden)).ToArray();
            }

            if (!localizeActions)
            {
                return actions;
            }

            // Localization writes onto the objects, so each action and its property array are
            // copied first to keep cached instances unchanged. The copies are shallow, so any
            // other nested references stay shared with the cache.
            actions = actions.Select(a =>
            {
                var copy = ShallowCopy(a);
                copy.Properties = copy.Properties?.Select(p => ShallowCopy(p)).ToArray();
                return copy;
            }).ToArray();

            LocalizeActions(actions);
            LocalizeActionsProperties(actions);
            return actions;
        }

        /// <inheritdoc />
        public IDictionary<FlowActionPropertyEditorType, string> GetActionEditors()
        {
            // The editor map is read from an enumeration and cached under one key when a cache
            // exists. A null result from the cache is replaced by an empty map.
            return _actionDesigners == null
                ? GetActionDesigners()
                : _actionDesigners.AddOrGetExisting(ActionDesignerCacheKey, GetActionDesigners) ?? new Dictionary<FlowActionPropertyEditorType, string>();
        }

        /// <summary>Gets action property definition</summary>
        /// <param name="actionName">The identifier of the action the property belongs to</param>
        /// <param name="propertyName">The name of the property</param>
        /// <returns>Action property definition</returns>
        public FlowActionPropertyInfo GetActionProperty(string actionName, string propertyName)
        {
            // Each call goes through localized copies from GetActions. SingleOrDefault throws if
            // two actions share the technical name or two properties share the name, and returns
            // null when no action matches.
            return GetActions().SingleOrDefault(a => a.TechnicalName == actionName)
                ?.Properties.SingleOrDefault(p => p.TechnicalName == propertyName);
        }

        /// <inheritdoc />
        public (string entityName, FlowActionPropertyInfo propertyInfo) GetEntityName(
            FlowDocumentModel document, string currentActionId, IValueType propertyType, FlowActionPropertyInfo propertyInfo = null)
        {
            // By default the current action and the given property are used. A
            // DynamicObjectValueType refers to another action's value, so both switch to that
            // action and to its property looked up by BaseId.
            var action = document.GetAction(currentActionId);
            var property = propertyInfo;
            if (propertyType is DynamicObjectValueType objectRef)
            {
                action = document.GetAction(objectRef.ActionId);
                property = GetActionProperty(action.Name, objectRef.BaseId);
            }

            if (action is FlowTriggerItem)
            {
                // Triggers delegate to the schema service picked for that trigger and property,
                // and only the first item of its result is used.
                var resolveCiResult = _triggerSchemaServiceProvider.GetSchemaService(action, property).GetPropertyEntityName(property, action, propertyType);
                return (resolveCiResult.Item1, property);
            }

            if (!string.IsNullOrEmpty(property?.TakeCiFromProperty) && property.Hidden)
            {
                // A hidden property with TakeCiFromProperty takes its entity from the value of the
                // named property on the same action. It falls back to the property type's first
                // entity name when that yields nothing.
                var following = action.GetValue(property.TakeCiFromProperty);
                var entityName = following?.ToValueType()?.EntityNames.FirstOrDefault();
                return (entityName ?? propertyType?.EntityNames.FirstOrDefault(), property);
            }
            else
            {
                return (propertyType?.EntityNames.FirstOrDefault(), property);
            }
        }

        /// <inheritdoc />
        public void ClearCache()
        {
            // Removes the actions list and both translation entries. The editor map cache and the
            // entity mapping are left as they are.
            _actionsCache?.RemoveEntry(ActionCacheKey);

            ClearLocalizationCache();
        }

        /// <summary>
        /// MemberwiseClone is protected on object, so it is reached through reflection to copy
        /// instances of other classes. Fields are copied and references are shared.
        /// </summary>
        private static readonly MethodInfo MemberwiseCloneMethod =
            typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);

        private static T ShallowCopy<T>(T source) where T : class =>
            (T)MemberwiseCloneMethod.Invoke(source, null);

        /// <summary>
        /// Action and property translations live in one cache under two separate keys.
        /// </summary>
        private void ClearLocalizationCache()
        {
            _actionsLocalizationCache?.RemoveEntry(ActionLocalizationCacheKey);
            _actionsLocalizationCache?.RemoveEntry(ActionPropertiesLocalizationCacheKey);
        }

        /// <summary>
        /// A null result from the cache is turned into an empty array so the Union in GetActions
        /// has something to enumerate.
        /// </summary>
        private FlowActionInfo[] GetAllActions() =>
            _actionsCache == null
                ? GetActionsInternal()
                : _actionsCache.AddOrGetExisting(ActionCacheKey, GetActionsInternal) ?? Array.Empty<FlowActionInfo>();

        private Dictionary<Guid, LocalizationDataAttribute[]> GetActionsLocalization()
        {
            return _actionsLocalizationCache == null
                ? GetLocalizationInternal()
                : _actionsLocalizationCache.AddOrGetExisting(ActionLocalizationCacheKey, GetLocalizationInternal) ?? new Dictionary<Guid, LocalizationDataAttribute[]>();
        }

        private Dictionary<Guid, LocalizationDataAttribute[]> GetActionsPropertiesLocalization()
        {
            return _actionsLocalizationCache == null
                ? GetLocalizationPropertiesInternal()
                : _actionsLocalizationCache.AddOrGetExisting(ActionPropertiesLocalizationCacheKey, GetLocalizationPropertiesInternal) ?? new Dictionary<Guid, LocalizationDataAttribute[]>();
        }

        private void LocalizeActions(IReadOnlyCollection<FlowActionInfo> actions)
        {
            if (actions == null || actions.Count == 0)
            {
                return;
            }

            var localization = GetActionsLocalization();
            if (localization == null)
                return;

            foreach (var action in actions)
            {
                // Actions with no entry or an empty attribute array keep their text. Each field is
                // replaced only when a localized value is returned, so a missing attribute keeps
                // the stored text.
                if (!localization.TryGetValue(action.Id, out var attributes) || !(attributes?.Length > 0))
                {
                    continue;
                }

                action.CaptionTemplate = GetLocalizedAttribute(attributes, nameof(FlowActionInfo.CaptionTemplate)) ?? action.CaptionTemplate;
                action.Name = GetLocalizedAttribute(attributes, nameof(FlowActionInfo.Name)) ?? action.Name;
                action.Description = GetLocalizedAttribute(attributes, nameof(FlowActionInfo.Description)) ?? action.Description;
            }
        }

        private void LocalizeActionsProperties(IReadOnlyCollection<FlowActionInfo> actions)
        {
            if (actions == null || actions.Count == 0)
            {
                return;
            }

            // Works like LocalizeActions, except that translations are keyed by property Id rather
            // than action Id.
            var localization = GetActionsPropertiesLocalization();
            if (localization == null)
                return;

            foreach (var action in actions)
            foreach (var property in action.Properties)
            {
                // The same skipping rule applies: no entry or an empty array leaves the property's
                // texts unchanged.
                if (!localization.TryGetValue(property.Id, out var attributes) || !(attributes?.Length > 0))
                {
                    continue;
                }
             
                property.Title = GetLocalizedAttribute(attributes, nameof(FlowActionPropertyInfo.Title)) ?? property.Title;               
                property.EditorTitle = GetLocalizedAttribute(attributes, nameof(FlowActionPropertyInfo.EditorTitle)) ?? property.EditorTitle;
                property.Description = GetLocalizedAttribute(attributes, nameof(FlowActionPropertyInfo.Description)) ?? property.Description;
            }
        }

        /// <summary>
        /// Built-in actions that are not stored in the repository. Here there is a single hidden
        /// "assign" action mapped to the workflow Assign statement, with a hidden To output and a
        /// hidden Value input.
        /// </summary>
        private static List<ActivityActionInfo> GetDefaultActions(bool includeHidden = true)
        {
            var actions = new List<(bool IsHidden, ActivityActionInfo Action)>();

            (bool IsHidden, ActivityActionInfo)[] defaultActions =
            {
                (
                    true, new ActivityActionInfo()
                    {
                        Name = "Assign",
                        TechnicalName = "assign",
                        ImplementationType = FlowActionImplementationType.Xaml,
                        ActivityTypeName = typeof(System.Activities.Statements.Assign).AssemblyQualifiedName,
                        Properties = new[]
                        {
                            new FlowActionPropertyInfo()
                            {
                                TechnicalName = "To",
                                DataType = ParameterDataType.Text,
                                IsOutput = true,
                                Hidden = true
                            },
                            new FlowActionPropertyInfo()
                            {
                                TechnicalName = "Value",
                                DataType = ParameterDataType.Text,
                                IsOutput = false,
                                Hidden = true
                            }
                        }
                    }
                )
            };

            actions.AddRange(defaultActions);
            // With includeHidden false, only entries whose IsHidden flag is false are kept, which
            // leaves an empty list for the single entry here.
            return includeHidden
                ? actions.Select(r => r.Action).ToList()
                : actions.Where(r => r.IsHidden != true).Select(r => r.Action).ToList();
        }

        /// <inheritdoc />
        public bool IsEntityCi(string entityName)
        {
            // A cached answer is returned first. Otherwise the schema is asked and the answer is
            // stored, including a negative one, so each name is looked up once.
            if (_entityTypeMapping.Value.TryGetValue(entityName, out var isCi))
            {
                return isCi;
            }

            isCi = _schemaService.TypeExists(entityName);

            _entityTypeMapping.Value[entityName] = isCi;

            return isCi;
        }

        private Dictionary<FlowActionPropertyEditorType, string> GetActionDesigners()
        {
            // The numeric value of each enumeration item is cast to an editor type, and its
            // ControlDescriptor extension becomes the descriptor string. A repeated value would
            // make ToDictionary throw.
            return _entityDataService
                .GetEnumeration("DWPWorkflowActionPropertyPickupDesigner")
                .Values.ToDictionary(e => (FlowActionPropertyEditorType)e.Value, e => e.Extentions["ControlDescriptor"].ToString());
        }

        private FlowActionInfo[] GetActionsInternal()
        {
            // Runs whenever the actions list is loaded from the repository. Clearing the
            // translations at that point makes them reload to match the new actions.
            ClearLocalizationCache();

            return _actionRepository.GetActions();
        }

        /// <summary>
        /// Loaders passed to the cache; each one calls the repository directly.
        /// </summary>
        private Dictionary<Guid, LocalizationDataAttribute[]> GetLocalizationInternal() => _actionRepository.GetActionsSchemaLocalization();
        private Dictionary<Guid, LocalizationDataAttribute[]> GetLocalizationPropertiesInternal() => _actionRepository.GetActionPropertiesSchemaLocalization();

        /// <summary>
        /// Keys inside the caches created in the constructor; the two translation keys share one
        /// cache.
        /// </summary>
        private const string ActionCacheKey = "FlowActions";
        private const string ActionLocalizationCacheKey = "FlowActionsLocalization";
        private const string ActionPropertiesLocalizationCacheKey = "FlowActionPropertiesLocalization";
        private const string ActionDesignerCacheKey = "FlowActionDesigners";
        private readonly ICollectionCache<string, FlowActionInfo[]> _actionsCache;
        private readonly ICollectionCache<string, Dictionary<FlowActionPropertyEditorType, string>> _actionDesigners;
        private readonly ICollectionCache<string, Dictionary<Guid, LocalizationDataAttribute[]>> _actionsLocalizationCache;
    }
}
