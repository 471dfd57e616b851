/*
 * Wires the workflow designer's business-logic module into the host's dependency container, then
 * fills the shared registries that the resolved services consult. Register first maps contracts to
 * implementations, some through RegisterSingletonType and some through RegisterType. It also adds
 * nine flow action editors under their own names. After those mappings exist, it resolves the
 * editor container, the value transformer container, the record repository provider and the
 * behaviour provider, and gives each its entries. The record type names passed to the data layer
 * are the same strings used to attach entity behaviours, so the two calls for one record type must
 * stay in step.
 */
using Valnonex.DWP.Workflows.BizLogic.Behaviors;
using Valnonex.DWP.Workflows.BizLogic.Code;
using Valnonex.DWP.Workflows.BizLogic.Code.Parsing.ConditionParsers;
using Valnonex.DWP.Workflows.BizLogic.Editors;
using Valnonex.DWP.Workflows.BizLogic.Extensions;
using Valnonex.DWP.Workflows.BizLogic.Providers;
using Valnonex.DWP.Workflows.BizLogic.Schema;
using Valnonex.DWP.Workflows.BizLogic.Schema.Properties;
using Valnonex.DWP.Workflows.BizLogic.Services;
using Valnonex.DWP.Workflows.BizLogic.Validation;
using Valnonex.DWP.Workflows.BizLogic.Validation.Validators;
using Valnonex.DWP.Workflows.BizLogic.ValueTransformation;
using Valnonex.DWP.Workflows.BizLogic.ValueTransformation.Transformers;
using Valnonex.DWP.Workflows.BizLogic.ValueTransformation.Transformers.Custom;
using Valnonex.DWP.Workflows.BizLogic.ValueTransformation.Transformers.Reference;
using Valnonex.DWP.Workflows.BizLogic.Xaml;
using Valnonex.DWP.Workflows.BizLogic.Xaml.Transformation.ComplianceRuleConditions;
using Valnonex.DWP.Workflows.Contracts;
using Valnonex.DWP.Workflows.Contracts.Code;
using Valnonex.DWP.Workflows.Contracts.DataContracts.Validation;
using Valnonex.DWP.Workflows.Contracts.NewDocument;
using Valnonex.DWP.Workflows.Contracts.Parsing;
using Valnonex.DWP.Workflows.Contracts.Persistence;
using Valnonex.DWP.Workflows.Contracts.RepositoryContracts;
using Valnonex.DWP.Workflows.Contracts.Schema;
using Valnonex.DWP.Workflows.Contracts.Services;
using Valnonex.DWP.Workflows.Contracts.Transformation;
using Valnonex.DWP.Workflows.Contracts.Xaml;
using Valnonex.DWP.Workflows.Persistence;
using Valnonex.DWP.Workflows.Persistence.Entities;
using Valnonex.Hosting.Contracts;
using Valnonex.Persistence.Contracts;
using System;
using Valnonex.DWP.Workflows.Contracts.Document;
using Valnonex.DWP.Workflows.Contracts.Document.Context;
using Valnonex.DWP.Workflows.Contracts.Editors;
using Valnonex.DWP.Workflows.Contracts.Trigger;

namespace Valnonex.DWP.Workflows.BizLogic.Properties
{
    /// <summary>
    /// Inherits LoadModuleConfig from DependencyRegistratorBase, which Register calls last with the
    /// container and a config resource name.
    /// </summary>
    public class DependencyRegistrator : DependencyRegistratorBase, IDependencyRegistrator
    {
        /// <summary>
        /// Mappings come before the resolver.Get calls that rely on them. For example,
        /// IFlowActionEditorContainer is added with RegisterSingletonType before it is resolved and
        /// filled, so moving a Get above its matching registration breaks the steps that follow it.
        /// </summary>
        public void Register(IDependencyContainer container, IDependencyResolver resolver)
        {
            //Services
            container.RegisterType<ICertificationManager, CertificationManager>();
            // Each repository contract for flows, actions, action categories, functions,
            // intermediates and localizations maps to exactly one concrete class, so every
            // consumer resolving one of these contracts receives that implementation.
            container.RegisterType<IFlowRepository, FlowRepository>();
            container.RegisterType<IFlowActionRepository, FlowActionRepository>();
            container.RegisterType<IFlowActionCategoryRepository, FlowActionCategoryRepository>();
            container.RegisterType<IFlowFunctionRepository, FlowFunctionRepository>();
            container.RegisterType<IFlowIntermediateRepository, FlowIntermediateRepository>();
            container.RegisterType<IFlowLocalizationRepository, FlowLocalizationRepository>();
            container.RegisterSingletonType<IJournalParametersExtractorService, JournalParametersExtractorService>();
            // The function, condition, parameter, reference, object configuration parameter and
            // document services come from the NewTransformation namespace. Of these six, only
            // IDocumentService is added with RegisterType; the other five use
            // RegisterSingletonType.
            container.RegisterSingletonType<IFunctionService, NewTransformation.FunctionService>();
            container.RegisterSingletonType<IConditionService, NewTransformation.ConditionService>();
            container.RegisterSingletonType<IParameterService, NewTransformation.ParameterService>();
            container.RegisterSingletonType<IReferenceService, NewTransformation.ReferenceService>();
            container.RegisterSingletonType<IObjectConfigurationParametersService, NewTransformation.ObjectConfigurationParametersService>();
            container.RegisterType<IDocumentService, NewTransformation.DocumentService>();
            container.RegisterType<IWdScriptsService, WdScriptsService>();
            container.RegisterType<ISchemaExpressionService, SchemaExpressionService>();
            container.RegisterSingletonType<ISchemaAttributeService, SchemaAttributeService>();
            container.RegisterSingletonType<IWdDbHelper, WdDbHelper>();
            // The observer is the interface singleton itself, so clearing its caches clears the
            // caches the schema browsing reads.
            container.RegisterSingletonType<ISchemaChangeObserver>("SchemaAttributeServiceObserver", _ => (ISchemaChangeObserver)resolver.Get<ISchemaAttributeService>());
            container.RegisterType<IXamlStoreService, XamlStoreService>();
            container.RegisterType<IXamlBuilder, XamlBuilder>();
            container.RegisterType<ISyntaxService, SyntaxService>();
            container.RegisterType<IFlowService, FlowService>();
            container.RegisterSingletonType<IFlowActionService, FlowActionService>();
            container.RegisterSingletonType<IFlowActionCategoryService, FlowActionCategoryService>();
            container.RegisterSingletonType<IFlowFunctionService, FlowFunctionService>();
            container.RegisterSingletonType<IDocumentActionService, DocumentActionService>();
            container.RegisterSingletonType<IValueTypeService, ValueTypeService>();
            container.RegisterSingletonType<IDisplayValueCalculatorService, DisplayValueCalculatorService>();
            container.RegisterSingletonType<IWorkflowDesignerAccountService, WorkflowDesignerAccountService>();
            container.RegisterType<IDocumentContextLoader, DocumentContextLoader>();
            container.RegisterType<IDocumentValidator, DocumentValidator>();
            container.RegisterType<IConditionDisplayValueExtractor, ConditionDisplayValueExtractor>();
            container.RegisterType<IComplianceRuleConditionsBuilder, ComplianceRuleConditionsBuilder>();
            container.RegisterType<IComplianceRuleService, ComplianceRuleService>();
            container.RegisterType<IXamlWorkflowService, XamlWorkflowService>();
            container.RegisterType<IEngineActivationService, EngineActivationService>();
            // The VB condition parser, the editor container and the value transformer container
            // are added with RegisterSingletonType, and the Register calls further down fill the
            // editor and transformer containers resolved from these entries.
            container.RegisterSingletonType<IVbConditionExpressionParser, VbConditionExpressionParser>();
            container.RegisterSingletonType<IFlowActionEditorContainer, FlowActionEditorContainer>();
            container.RegisterSingletonType<IValueTransformerContainer, ValueTransformerContainer>();
            container.RegisterType<IFlowActionEditorFactory, FlowActionEditorFactory>();
            container.RegisterType<ITriggerSchemaServiceProvider, TriggerSchemaServiceProvider>();
            container.RegisterSingletonType<ILocalizationService, LocalizationService>();
            // Validation is wired in two layers: model providers for a whole flow and for a single
            // FlowActivityItem, and validators for action infos and action property infos. The
            // factory contract at the end of the group maps to ValidatorModelProviderFactory.
            container.RegisterType<IValidatorModelProvider, FlowValidatorProvider>();
            container.RegisterType<IValidatorModelProvider<Contracts.Document.FlowActivityItem>, FlowActionValidatorProvider>();
            container.RegisterType<IValidator<Contracts.DataContracts.Actions.FlowActionPropertyInfo>, ActionPropertyValidator>();
            container.RegisterType<IValidator<Contracts.DataContracts.Actions.FlowActionInfo>, ActionValidator>();
            container.RegisterType<IValidatorModelProviderFactory, ValidatorModelProviderFactory>();
            // Each editor is registered under its own class name through nameof, the same key used
            // by the factories handed to the editor container below. The registration key and the
            // lookup key must stay identical, and nameof keeps both tied to the class name.
            container.RegisterType<IFlowActionEditor, FlowActionPropertyObjectEditor>(nameof(FlowActionPropertyObjectEditor));
            container.RegisterType<IFlowActionEditor, FlowActionPropertyTextEditor>(nameof(FlowActionPropertyTextEditor));
            container.RegisterType<IFlowActionEditor, FlowActionPropertySchemaEditor>(nameof(FlowActionPropertySchemaEditor));
            container.RegisterType<IFlowActionEditor, FlowActionPropertyCommonEditor>(nameof(FlowActionPropertyCommonEditor));
            container.RegisterType<IFlowActionEditor, FlowActionPropertyBooleanEditor>(nameof(FlowActionPropertyBooleanEditor));
            container.RegisterType<IFlowActionEditor, FlowActionPropertyNumericEditor>(nameof(FlowActionPropertyNumericEditor));
            container.RegisterType<IFlowActionEditor, FlowActionPropertyDateEditor>(nameof(FlowActionPropertyDateEditor));
            container.RegisterType<IFlowActionEditor, FlowActionArrayPickerEditor>(nameof(FlowActionArrayPickerEditor));
            container.RegisterType<IFlowActionEditor, FlowActionEnumPickerEditor>(nameof(FlowActionEnumPickerEditor));

            // The data layer learns the three record entity classes under string names. These
            // names reappear in the behaviour registrations below, and for the flow type it is
            // also the key CertificationManager looks up a license for.
            var dataLayer = resolver.Get<IGenericRecordRepositoryProvider>();
            dataLayer.RegisterRecordType<FlowRecord>("DWPWorkflowType");
            dataLayer.RegisterRecordType<FlowActionRecord>("DWPWorkflowActionType");
            dataLayer.RegisterRecordType<FlowActionCategoryRecord>("PLSLComponentCategoryClassBase");

            // Each Register call stores a delegate rather than an editor instance, so every
            // invocation asks the resolver for the named editor again. The nine delegates mirror
            // the nine named registrations above one to one.
            var editorContainer = resolver.Get<IFlowActionEditorContainer>();
            editorContainer.Register(() => resolver.Get<IFlowActionEditor>(nameof(FlowActionPropertyObjectEditor)));
            editorContainer.Register(() => resolver.Get<IFlowActionEditor>(nameof(FlowActionPropertyTextEditor)));
            editorContainer.Register(() => resolver.Get<IFlowActionEditor>(nameof(FlowActionPropertySchemaEditor)));
            editorContainer.Register(() => resolver.Get<IFlowActionEditor>(nameof(FlowActionPropertyCommonEditor)));
            editorContainer.Register(() => resolver.Get<IFlowActionEditor>(nameof(FlowActionPropertyBooleanEditor)));
            editorContainer.Register(() => resolver.Get<IFlowActionEditor>(nameof(FlowActionPropertyNumericEditor)));
            editorContainer.Register(() => resolver.Get<IFlowActionEditor>(nameof(FlowActionPropertyDateEditor)));
            editorContainer.Register(() => resolver.Get<IFlowActionEditor>(nameof(FlowActionArrayPickerEditor)));
            editorContainer.Register(() => resolver.Get<IFlowActionEditor>(nameof(FlowActionEnumPickerEditor)));

            // Transformers are keyed by the CLR type of the value they convert: eight activity
            // data reference, step or expression types, then DateTime and the Enum base type.
            var transformationContainer = resolver.Get<IValueTransformerContainer>();
            transformationContainer.Register<StaticObjectReferenceTransformer>(typeof(Valnonex.Workflows.Activities.Common.Data.StaticObjectReference));
            transformationContainer.Register<DynamicObjectReferenceTransformer>(typeof(Valnonex.Workflows.Activities.Common.Data.DynamicObjectReference));
            transformationContainer.Register<VariableObjectReferenceTransformer>(typeof(Valnonex.Workflows.Activities.Common.Data.InputVariableObjectReference));
            transformationContainer.Register<PickupReferenceTransformer>(typeof(Valnonex.Workflows.Activities.Common.Data.PickupReference));
            transformationContainer.Register<ObjectReferenceTransformer>(typeof(Valnonex.Workflows.Activities.Common.Data.ObjectReference));
            transformationContainer.Register<VisualStepTransformer>(typeof(Valnonex.Workflows.Activities.Common.Data.VisualizationStep));
            transformationContainer.Register<ObjectAttributeObjectReferenceTransformer>(typeof(Valnonex.Workflows.Activities.Common.Data.ObjectAttributeObjectReference));
            transformationContainer.Register<ObjectExpressionTransformer>(typeof(Valnonex.Workflows.Activities.Common.Data.ObjectExpression));
            transformationContainer.Register<DateValueTransformer>(typeof(DateTime));
            transformationContainer.Register<EnumTransformer>(typeof(Enum));

            //TriggerCertification
            var certificationManager = resolver.Get<ICertificationManager>();

            //Behaviour
            var entityBehaviorProvider = resolver.Get<IEntityBehaviorProvider>();
            // Behaviours are attached per record type under the same names used with
            // RegisterRecordType above, and only the flow behaviour receives the certification
            // manager. With CertificationManager, IsLicensed("DWPWorkflowType") asks the licensing
            // Provider about the license mapped to that name. Any name absent from its dictionary,
            // such as "DWPWorkflowActionType", counts as licensed.
            entityBehaviorProvider.Register<FlowRecord>(new FlowBehavior(resolver, certificationManager), "DWPWorkflowType");
            entityBehaviorProvider.Register<FlowActionRecord>(new FlowActionBehavior(resolver), "DWPWorkflowActionType");
            entityBehaviorProvider.Register<FlowActionCategoryRecord>(new FlowActionCategoryBehavior(resolver), "PLSLComponentCategoryClassBase");

            // the delete behaviours of the module's types
            LoadModuleConfig(container, "Properties.module.config");
        }
    }
}
