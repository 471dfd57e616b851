/*
 * Declares the service contracts that the designer workflow logic depends on. They cover a
 * licensing check, catalogues of action categories, functions and actions, and flow storage from
 * creation through release and status. They also cover engine activation for scheduled flows,
 * switching XAML workflows on and off, and string localization. Only interfaces are declared, so
 * callers and implementations meet through these signatures alone. The category and action
 * services each expose their own ClearCache.
 */
using System;
using System.Collections.Generic;
using Valnonex.DWP.Workflows.Contracts.DataContracts;
using Valnonex.DWP.Workflows.Contracts.DataContracts.Actions.Categories;

namespace Valnonex.DWP.Workflows.Contracts.Services
{
    public interface ICertificationManager
    {
        bool IsLicensed(string ciName);
    }

    public interface IFlowActionCategoryService
    {
        /// <summary>
        /// Because localize defaults to true, a call without arguments requests localized
        /// categories; pass false to skip localization.
        /// </summary>
        FlowActionCategoryInfo[] GetCategories(bool localize = true);
        /// <summary>
        /// Resets only this service's cache; the action service has a separate ClearCache.
        /// </summary>
        void ClearCache();
    }

    public interface IFlowFunctionService
    {
        /// <summary>
        /// onlyEnabled defaults to false, so a call without arguments applies no such filter.
        /// </summary>
        FlowFunctionInfo[] GetFunctions(bool onlyEnabled = false);
    }

    public interface IWorkflowDesignerAccountService
    {
        ProfileData Initialize();
    }

    public interface IJournalParametersExtractorService
    {
        List<string> ExtractParameters(int value);
    }

    public interface ILocalizationService
    {
        /// <summary>
        /// parameters is a params array, so callers may pass any number of values, including none.
        /// </summary>
        string LocalizeString(Guid localizedStringId, params object[] parameters);
    }
}

namespace Valnonex.DWP.Workflows.Contracts.Services
{
    using Valnonex.DWP.Workflows.Contracts.DataContracts.Actions;
    using Valnonex.DWP.Workflows.Contracts.Document;
    using Valnonex.DWP.Workflows.Contracts.Transformation.ValueTypes;
    using Valnonex.ServiceRepository.Contracts.DataContracts;

    /// <summary>The catalogue of flow actions (triggers and steps) and their property editors.</summary>
    public interface IFlowActionService
    {
        /// <summary>
        /// Both fragment ids are nullable, so a caller can supply one and pass null for the other.
        /// </summary>
        WorkflowComponentPropertyInfo[] GetExecutionComponentProperties(Guid? wfActivityFragmentId, Guid? xamlWorkflowFragmentId);
        FlowActionImplementationInfo AnalyseImplementation(FlowActionImplementationMethod method);
        /// <summary>
        /// Both flags default to true, so a plain call asks for localized actions with hidden ones
        /// included.
        /// </summary>
        FlowActionInfo[] GetActions(bool localizeActions = true, bool includeHidden = true);
        /// <summary>
        /// Keyed by editor type, with one string for each type.
        /// </summary>
        IDictionary<FlowActionPropertyEditorType, string> GetActionEditors();
        FlowActionPropertyInfo GetActionProperty(string actionName, string propertyName);
        (string entityName, FlowActionPropertyInfo propertyInfo) GetEntityName(FlowDocumentModel document, string currentActionId, IValueType propertyType, FlowActionPropertyInfo propertyInfo = null);
        void ClearCache();
        bool IsEntityCi(string entityName);
    }

    public interface IDocumentActionService
    {
        string GetActionTitle(FlowActionItemBase action, FlowDocumentModel document);
    }

    /// <summary>Display strings of expression values.</summary>
    public interface IValueTypeService
    {
        object GetDisplayString(ExpressionValueType valueType, FlowActionPropertyInfo actionProperty, FlowDocumentModel document);
        object GetDisplayPropertyTitle(ExpressionValueType valueType, FlowActionPropertyInfo actionProperty, FlowDocumentModel document);
    }
}

namespace Valnonex.DWP.Workflows.Contracts.Services
{
    using Valnonex.DWP.Workflows.Contracts.DataContracts;
    using Valnonex.DWP.Workflows.Contracts.DataContracts.Actions;
    using Valnonex.DWP.Workflows.Contracts.Document;

    /// <summary>Stores designer flows: create, copy, edit, validate, release, activate.</summary>
    public interface IFlowService
    {
        Guid Create(FlowInfoBase flowInfo);
        Guid[] Clone(Guid[] flowIds);
        void Update(Guid id, FlowModel flow);
        FlowInfo Get(Guid id);
        /// <summary>
        /// Delivers its result through the onGetting callback, which receives a flag and a list of
        /// objects, instead of a return value.
        /// </summary>
        void DisplayExpressionGetter(FlowActionPropertyInfo actionProperty, FlowActionItemBase documentAction, FlowDocumentModel document, Action<bool, IList<object>> onGetting);
        /// <summary>
        /// actionId and propertyId are optional and default to null.
        /// </summary>
        FlowResult Validate(Guid id, string actionId = null, string propertyId = null);
        void Release(Guid id, ReleaseFlowInfo info);
        /// <summary>
        /// Applies one status value to every id in the array, unlike IFlowRepository.SetStatus,
        /// which takes a single id.
        /// </summary>
        void SetStatus(Guid[] ids, int status);
    }
}

namespace Valnonex.DWP.Workflows.Contracts.Services
{
    using Valnonex.DWP.Workflows.Contracts.DataContracts;

    /// <summary>The engine activation (schedule) that starts a flow released with a schedule trigger.</summary>
    public interface IEngineActivationService
    {
        /// <summary>
        /// Each of the three members takes the whole FlowInfo, not just its id.
        /// </summary>
        void EnableEngineActivation(FlowInfo flowInfo);
        void DisableEngineActivation(FlowInfo flowInfo);
        void RemoveEngineActivation(FlowInfo flowInfo);
    }

    /// <summary>Switches the XAML workflow generated for a flow on and off.</summary>
    public interface IXamlWorkflowService
    {
        /// <summary>
        /// Takes the fragment id of the XAML workflow, not the flow's own id.
        /// </summary>
        void ActivateWorkflow(Guid xamlWorkflowFragmentId);
        void DeactivateWorkflow(Guid xamlWorkflowFragmentId);
    }
}

namespace Valnonex.DWP.Workflows.Contracts.Services
{
    /// <summary>The designer's script service (no member is called in this module).</summary>
    public interface IWdScriptsService
    {
    }
}
