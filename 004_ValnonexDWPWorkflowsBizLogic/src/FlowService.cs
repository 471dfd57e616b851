/*
 * Manages workflow flows that are kept as a stored flow record plus an optional intermediate draft
 * of the flow's JSON document, and reads prefer the draft's document when one exists. Create and
 * Clone write both the flow row and a draft, and Update rewrites the flow info and the draft, then
 * recomputes the integration context from the document's trigger. Release builds XAML from the
 * effective document and registers it as a new version. In one UI transaction it then writes the
 * returned version ids back, removes the draft and runs a trigger-specific post-release action.
 * SetStatus uses the same trigger lookup to re-run or undo those trigger side effects.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Valnonex.Common;
using Valnonex.Common.Json;
using Valnonex.ServiceRepository.BizLogic.Components.Repositories;
using Valnonex.ServiceRepository.Contracts.Components;
using Valnonex.ServiceRepository.Contracts.DataContracts;
using Valnonex.Workflows.Activities.Common;
using Valnonex.Hosting.Contracts;
using Valnonex.DWP.Workflows.Contracts.DataContracts;
using Valnonex.DWP.Workflows.Contracts.DataContracts.Actions;
using Valnonex.DWP.Workflows.Contracts.DataContracts.Validation;
using Valnonex.DWP.Workflows.Contracts.Document.Context;
using Valnonex.DWP.Workflows.Contracts.Document;
using Valnonex.DWP.Workflows.Contracts.Exceptions;
using Valnonex.DWP.Workflows.Contracts.NewDocument;
using Valnonex.DWP.Workflows.Contracts.Editors;
using Valnonex.DWP.Workflows.Contracts.Services;
using Valnonex.DWP.Workflows.Contracts.Xaml;
using Valnonex.DWP.Workflows.Contracts.PostReleaseActions;
using Valnonex.DWP.Workflows.Contracts.Transformation.Placeholders;
using Valnonex.DWP.Workflows.Contracts.Persistence;
using Valnonex.DWP.Workflows.Contracts.NewDocument.Items;
using Valnonex.DWP.Workflows.BizLogic.Behaviors;
using Valnonex.DWP.Workflows.BizLogic.Extensions;
using Valnonex.DWP.Workflows.BizLogic.PostReleaseActions;
using Valnonex.DWP.Workflows.BizLogic.Services;
using Valnonex.DWP.Workflows.BizLogic.Validation;
using Valnonex.Persistence.Contracts;
using Valnonex.DWP.Workflows.BizLogic.Xaml.Transformation;
using Guid = System.Guid;

namespace Valnonex.DWP.Workflows.BizLogic
{
    /// <summary>
    /// Provides CRUD operations for flow perssitence object
    /// </summary>
    public class FlowService : IFlowService
    {
        /// <summary>
        /// Kept after construction so each post-release action created from the trigger name can be
        /// given it.
        /// </summary>
        private IDependencyResolver _dependencyResolver;
        private IXamlStoreService _xamlStoreService;
        private Valnonex.Persistence.Contracts.IDbProvider _persistenceProvider;
        private IUserProvider currentUserProvider;
        private IDocumentValidator _documentValidator;
        private IFlowActionService _flowActionService;
        private IFlowActionEditorFactory _flowActionEditorFactory;
        private IXamlBuilder _xamlBuilder;
        private IDocumentContextLoader _contextLoader;
        /// <summary>
        /// Resolved on first use. It turns the stored JSON into the FlowDocument that Release and
        /// SetStatus pass to the XAML builder and to post-release actions.
        /// </summary>
        private Lazy<IDocumentService> _flowDocumentService;

        /// <summary>
        /// Integration context value used when a trigger supplies none. Create requires a
        /// registered context with this value and throws otherwise.
        /// </summary>
        private const int ServiceApprovalContext = 1;

        /// <summary>
        /// These repositories and services are resolved only on first .Value access, so
        /// constructing the service does not resolve them.
        /// </summary>
        private readonly Lazy<IXamlComponentRepository> _xamlComponentRepository;
        private readonly Lazy<IFlowRepository> _flowRepository;
        private readonly Lazy<IFlowIntermediateRepository> _intermediateRepository;
        private readonly Lazy<IComplianceRuleService> _complianceRuleService;
        private readonly Lazy<IEngineActivationService> _engineActivationService;

        public FlowService(IDependencyResolver dependencyResolver)
        {
            _dependencyResolver = dependencyResolver;
            _xamlStoreService = dependencyResolver.Get<IXamlStoreService>();
            _persistenceProvider = dependencyResolver.Get<Valnonex.Persistence.Contracts.IDbProvider>();
            currentUserProvider = dependencyResolver.Get<IUserProvider>();
            _documentValidator = dependencyResolver.Get<IDocumentValidator>();
            _flowActionService = dependencyResolver.Get<IFlowActionService>();
            _flowActionEditorFactory = dependencyResolver.Get<IFlowActionEditorFactory>();
            _xamlBuilder = dependencyResolver.Get<IXamlBuilder>();
            _contextLoader = dependencyResolver.Get<IDocumentContextLoader>();
            _flowDocumentService = new Lazy<IDocumentService>(dependencyResolver.Get<IDocumentService>);
            _xamlComponentRepository = new Lazy<IXamlComponentRepository>(dependencyResolver.Get<IXamlComponentRepository>);
            _flowRepository = new Lazy<IFlowRepository>(dependencyResolver.Get<IFlowRepository>);
            _intermediateRepository = new Lazy<IFlowIntermediateRepository>(dependencyResolver.Get<IFlowIntermediateRepository>);
            _complianceRuleService = new Lazy<IComplianceRuleService>(dependencyResolver.Get<IComplianceRuleService>);
            _engineActivationService = new Lazy<IEngineActivationService>(dependencyResolver.Get<IEngineActivationService>);
        }

        /// <summary>
        /// Serializes a fresh FlowDocumentModel and stores the same JSON both on the flow row and
        /// in the draft. The draft is keyed by the intermediate id that CreateFlow returns, while
        /// the caller gets the flow id.
        /// </summary>
        public Guid Create(FlowInfoBase flowInfo)
        {
            var document = new FlowDocumentModel().ToJson();
            var integrationContext = _xamlComponentRepository.Value.GetIntegrationContexts()
                                                             .FirstOrDefault(i => i.Value == ServiceApprovalContext) ??
                                     throw new PandoraException("Incorrect integration context.");
            var (flowId, flowIntermediateId) = _flowRepository.Value.CreateFlow(flowInfo.Name, document, integrationContext.Value, flowInfo.Description);
            _intermediateRepository.Value.Create(flowIntermediateId, currentUserProvider.GetCurrentUser(), document);
            return flowId;
        }

        /// <summary>
        /// Clones in input order. An exception for one id stops the remaining ids, and copies
        /// already made are not undone here.
        /// </summary>
        public Guid[] Clone(Guid[] flowIds) => flowIds.Select(Clone).ToArray();

        /// <summary>
        /// GetLatestVersion overlays any pending draft, so the copy gets the draft's document
        /// rather than the stored one. When no row is found for the integration context, the value
        /// falls back to 0. For example, "Order flow" is copied as "Order flow (Copy)", and cloning
        /// that copy gives "Order flow (Copy) (Copy)".
        /// </summary>
        private Guid Clone(Guid flowId)
        {
            var flowInfo = GetLatestVersion(flowId);
            var flowXamlInfo = _flowRepository.Value.GetFlow<FlowXamlInfo>(
                flowId,
                "IntegrationContext",
                (dataRow, obj) => { obj.IntegrationContext = dataRow?.GetValue("IntegrationContext", 0).Value ?? 0; });

            var newName = flowInfo.Name + " (Copy)";
            var (newFlowId, newFlowInterm) = _flowRepository.Value.CreateFlow(newName,
                                                                              flowInfo.Document,
                                                                              flowXamlInfo.IntegrationContext,
                                                                              flowInfo.Description);

            _intermediateRepository.Value.Create(newFlowInterm, currentUserProvider.GetCurrentUser(), flowInfo.Document);
            return newFlowId;
        }

        /// <summary>
        /// The flow must already exist. The draft is read before the flow info is written. It is
        /// then either updated with the current user and new document or created if absent. The
        /// integration context is recomputed last, from the incoming document.
        /// </summary>
        public void Update(Guid id, FlowModel flow)
        {
            if (!_flowRepository.Value.HasFlow(id))
            {
                throw new PandoraException($"Flow {id} was not created yet");
            }

            var intermediate = _intermediateRepository.Value.Get(id);

            _flowRepository.Value.UpdateFlowInfo(id, flow);
            _flowRepository.Value.HandleLocalizationsAndTranslations(id, flow.Localizations, flow.Translations);

            if (intermediate != null)
            {
                intermediate.User = currentUserProvider.GetCurrentUser();
                intermediate.Document = flow.Document;
                _intermediateRepository.Value.Update(id, intermediate);
            }
            else
            {
                _intermediateRepository.Value.Create(id, currentUserProvider.GetCurrentUser(), flow.Document);
            }

            UpdateIntegrationContext(id, flow);
        }

        /// <summary>
        /// Finds the trigger action whose technical name matches the document's trigger name. If no
        /// action matches, or the match has no integration context, value 1 is used. First throws
        /// when the chosen value is not a registered integration context.
        /// </summary>
        private void UpdateIntegrationContext(Guid id, FlowModel flowModel)
        {
            var flowXamlInfo = GetFlowXamlInfo(id);
            var flowDocumentContext = _contextLoader.Load(flowModel.Document);
            var trigger = _flowActionService.GetActions(true, true).FirstOrDefault(s => s.TechnicalName == flowDocumentContext.Document.Trigger?.Name);

            var integrationContext =
                _xamlComponentRepository.Value.GetIntegrationContexts().First(i => i.Value == (trigger?.IntegrationContext ?? ServiceApprovalContext));

            _flowRepository.Value.UpdateIntegrationContext(flowXamlInfo.Id, integrationContext.Value);
        }
        
        /// <summary>
        /// Returns the flow with any draft document applied, and throws when that document is null
        /// or empty.
        /// </summary>
        public FlowInfo Get(Guid id)
        {
            var flowInfo = GetLatestVersion(id);

            if (flowInfo.Document.IsNullOrEmpty())
                throw new PandoraException("Flow was not saved yet");

            return flowInfo;
        }

        /// <summary>
        /// Reports display values through the callback instead of returning them. When any guard
        /// below fails, the method returns without ever calling onGetting.
        /// </summary>
        public void DisplayExpressionGetter(
            FlowActionPropertyInfo actionProperty,
            FlowActionItemBase documentAction,
            FlowDocumentModel document,
            Action<bool, IList<object>> onGetting)
        {
            // Skips a null property, the Controller editor, an action that lacks the property, a
            // null value, or a value whose text holds no value placeholder.
            if (actionProperty == null ||
                actionProperty.Editor == FlowActionPropertyEditorType.Controller ||
                !documentAction.TryGetValue(actionProperty.TechnicalName, out var value) ||
                value == null ||
                !value.ToString().ContainsValuePlaceholder())
            {
                return;
            }

            var editor = _flowActionEditorFactory.GetEditorWithConfiguration(actionProperty, new FlowActionEditorContext { Document = document });

            // Shared with both branches. In the JSON-array branch each element overwrites it, so
            // it ends up reflecting only the last element, and it stays false for an empty array.
            var isArrayValues = false;
            // When the value is a JSON array, each element is resolved separately and array
            // results are flattened. For example, elements resolving to "x" and to ["y","z"] give
            // the list x, y, z with the flag true. Otherwise the whole value is resolved once.
            var displayValues = value.TryParseJArray(out var jArray)
                                    ? jArray.SelectMany(s =>
                                    {
                                        var displayValue = editor.GetDisplayValue(
                                            s.ToString().GetValuePlaceholder(),
                                            actionProperty,
                                            documentAction);

                                        var isValueJArray = displayValue.ToJson().TryParseJArray(out var jDisplayValueArray);

                                        isArrayValues = isValueJArray;

                                        return !isValueJArray ? new[] { displayValue } : jDisplayValueArray.Select(d => (object)d.ToString());
                                    }).ToList()
                                    : GetDisplayValues(value.ToString(), out isArrayValues);

            // in case when there's only one item, but component requires list of items
            var isMultiple = actionProperty.ToActivityPropertyInfo()?.IsMultiple ?? false;
            // A multiple-valued property forces list handling even when only one value was
            // produced.
            onGetting?.Invoke(isMultiple || isArrayValues, displayValues.ToList());

            // The out parameter shadows the outer flag and assigns it through the call's out
            // argument. An array result becomes its elements as strings, and anything else becomes
            // a one-item list.
            List<object> GetDisplayValues(string valuePlaceholder, out bool isArrayValues)
            {
                var displayValue = editor.GetDisplayValue(valuePlaceholder.GetValuePlaceholder(), actionProperty, documentAction);

                isArrayValues = displayValue.ToJson().TryParseJArray(out var jResultArray);

                var result = isArrayValues
                                 ? jResultArray.Select(d => (object)d.ToString()).ToList()
                                 : new List<object>(1) { displayValue };

                return result;
            }
        }

        /// <summary>
        /// Validates the latest document, narrowed to one action or property when their ids are
        /// given. It throws when nothing has been saved.
        /// </summary>
        public FlowResult Validate(Guid id, string actionId = null, string propertyId = null)
        {
            var flowInfo = GetLatestVersion(id);

            if (flowInfo.Document.IsNullOrEmpty())
            {
                throw new PandoraException("Flow was not saved yet");
            }

            var documentContext = _contextLoader.Load(flowInfo.Document);
            var validationContext = CreateValidationContext(documentContext.Document, actionId, propertyId);
            var validationResult = _documentValidator.Validate(validationContext);
            return new FlowResult(validationResult);
        }

        /// <summary>
        /// Works on the stored flow row with the draft's document, if any, so a release can publish
        /// unsaved-to-row edits.
        /// </summary>
        public void Release(Guid id, ReleaseFlowInfo info)
        {
            var flowInfo = GetFlowInfo(id);
            var document = _flowDocumentService.Value.Create(flowInfo.Document);
            var xaml = _xamlBuilder.Build(flowInfo.Name, document);
            // Uses the trigger descriptor's integration context, or 1 when it has none.
            var integrationContext = Array.Find(_xamlComponentRepository.Value.GetIntegrationContexts(), c => c.Value == (document.Trigger.Descriptor.IntegrationContext ?? ServiceApprovalContext)).Value;

            // Passing the existing XamlObjectId and current version numbers lets the store
            // register a new version for that object. IsMajorVersion controls which number
            // advances.
            var xamlResult = _xamlStoreService.RegisterXamlVersion(new RegisterXamlInfo
            {
                Id = flowInfo.XamlObjectId,
                Title = flowInfo.Name,
                Xaml = xaml,
                IntegrationContext = integrationContext,
                Category = new Guid("C9B43904-E9B9-E111-62A8-00261890E11F"),
                IsMajorVersion = info.IsMajorVersion,
                MajorVersion = flowInfo.MajorVersion,
                MinorVersion = flowInfo.MinorVersion,
                Comment = info.Comment,
                Icon = @"Workflows\Workflow\branch.png"
            });

            // The version ids are written back, the draft removed and the post-release action run
            // inside one UI transaction. The XAML registration above happens before it and outside
            // it.
            _persistenceProvider.RunInUiTransaction(() =>
            {
                // Maps the returned tuple as Item1 object id, Item2 XAML id, Item3 released
                // version id, Item4 major version and Item5 minor version.
                flowInfo.MajorVersion = xamlResult.Item4;
                flowInfo.MinorVersion = xamlResult.Item5;
                flowInfo.XamlId = xamlResult.Item2;
                flowInfo.XamlObjectId = xamlResult.Item1;
                flowInfo.XamlReleasedVersionId = xamlResult.Item3;
                flowInfo.IntegrationContext = integrationContext;

                _flowRepository.Value.ReleaseFlow(id, flowInfo);
                _intermediateRepository.Value.Remove(id);

                GetPostReleaseTriggerAction(document)?.Execute(flowInfo, document);
            });
        }

        /// <summary>
        /// Throws when the flow row cannot be read. Otherwise the draft's document, when present,
        /// replaces the stored one.
        /// </summary>
        private FlowXamlInfo GetFlowInfo(Guid id)
        {
            var intermediate = _intermediateRepository.Value.Get(id);

            var flowInfo = GetFlowXamlInfo(id) ?? throw new PandoraException($"Flow with Id = '{id}' doesn't have any saved version");

            if (intermediate != null)
            {
                flowInfo.Document = intermediate.Document;
            }

            return flowInfo;
        }

        /// <summary>
        /// Reads the XAML ids along with the flow. When the data row is null, both ids are left
        /// null.
        /// </summary>
        private FlowXamlInfo GetFlowXamlInfo(Guid flowId)
        {
            var flowInfo = _flowRepository.Value.GetFlow<FlowXamlInfo>(
                flowId,
                "XamlWorkflow as XamlId, XamlWorkflow.[Expression-ObjectID] as XamlObjectId",
                (dataRow, obj) =>
                {
                    obj.XamlId = dataRow?.GetValue("XamlId", (Guid?)null).Value;
                    obj.XamlObjectId = dataRow?.GetValue("XamlObjectId", (Guid?)null).Value;
                });

            return flowInfo;
        }

        /// <summary>
        /// When a draft exists, both the id and the document come from it. HasIntermediateVersion
        /// records whether that happened.
        /// </summary>
        private FlowInfo GetLatestVersion(Guid flowId)
        {
            var intermediate = _intermediateRepository.Value.Get(flowId);
            var flow = _flowRepository.Value.GetFlow<FlowInfo>(flowId, null, null);

            if (intermediate != null)
            {
                flow.Id = intermediate.Flow;
                flow.Document = intermediate.Document;
            }

            flow.HasIntermediateVersion = intermediate != null;

            return flow;
        }

        /// <summary>
        /// Later arguments override what is validated: a property id beats an action id, which
        /// beats the whole document. For example, actionId "A1" with propertyId "P" validates the
        /// value "P", and FlowAction is A1's action.
        /// </summary>
        private static DocumentValidationContext CreateValidationContext(FlowDocumentModel flowDocument, string actionId = null, string propertyId = null)
        {
            FlowActionItemBase flowAction = null;
            string propertyTechnicalName = null;
            object value = flowDocument;

            if (actionId != null)
            {
                flowAction = flowDocument.GetAction(actionId);
                value = flowAction;
            }

            if (propertyId != null)
            {
                propertyTechnicalName = propertyId;
                value = propertyId;
            }

            return new DocumentValidationContext(value)
            {
                FlowDocument = flowDocument,
                FlowAction = flowAction,
                PropertyTechnicalName = propertyTechnicalName
            };
        }

        /// <summary>
        /// For each id, the new status is stored first, and then the effective document is rebuilt
        /// to find its trigger's post-release action.
        /// </summary>
        public void SetStatus(Guid[] ids, int status)
        {
            var isActivated = status == FlowBehavior.ActivatedStatus;
            foreach (var id in ids)
            {
                _flowRepository.Value.SetStatus(id, status);
                var flowInfo = GetFlowInfo(id);
                var document = _flowDocumentService.Value.Create(flowInfo.Document);
                var postReleaseTriggerAction = GetPostReleaseTriggerAction(document);

                // Activation re-runs the trigger's post-release action in a UI transaction, as a
                // release does.
                if (isActivated)
                {
                    _persistenceProvider.RunInUiTransaction(() =>
                    {
                        postReleaseTriggerAction?.Execute(flowInfo, document);
                    });
                }
                else
                {
                    // Matches on the runtime type of the action. Types with no case here, and a
                    // null action, cause no deactivation step.
                    switch (postReleaseTriggerAction)
                    {
                        case ComplianceRuleTriggerPostReleaseAction _:
                            _complianceRuleService.Value.SetFlowComplianceRuleStatus(id, false);
                            break;
                        case ScheduleTriggerPostReleaseAction _:
                            _engineActivationService.Value.DisableEngineActivation(flowInfo);
                            break;

                    }
                }
            }
        }

        /// <summary>
        /// Maps the trigger name by exact string match to a new action instance. Unknown names
        /// return null, which callers skip through the null-conditional call.
        /// </summary>
        private IPostReleaseAction GetPostReleaseTriggerAction(FlowDocument document)
        {
            switch (document.Trigger.Name)
            {
                case "OnRecordCreation":
                    return new ItemCreatedTriggerPostReleaseAction(_dependencyResolver);
                case "OnRecordUpdate":
                    return new ItemUpdatedTriggerPostReleaseAction(_dependencyResolver);
                case "Major Incident Proposal Available":
                    return new MajorIncidentTriggerPostReleaseAction(_dependencyResolver);
                case "On a schedule":
                    return new ScheduleTriggerPostReleaseAction(_dependencyResolver);
                default:
                    return null;
            }
        }
    }
}
