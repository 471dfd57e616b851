using System;
using System.Collections.Generic;
using Valnonex.DWP.Workflows.Contracts.DataContracts;
using Valnonex.Pandora.Contracts.Internationalization;

namespace Valnonex.DWP.Workflows.Contracts.RepositoryContracts
{
    public interface IFlowFunctionRepository
    {
        FlowFunctionFullInfo[] GetFunctions();
        Dictionary<Guid, LocalizationDataAttribute[]> GetFunctionsSchemaLocalization();
    }
}

namespace Valnonex.DWP.Workflows.Contracts.Persistence
{
    using Valnonex.DWP.Workflows.Contracts.DataContracts.Actions.Categories;

    public interface IFlowActionCategoryRepository
    {
        FlowActionCategoryInfo[] GetCategories();
        Dictionary<Guid, LocalizationDataAttribute[]> GetCategoriesSchemaLocalization();
    }
}

namespace Valnonex.DWP.Workflows.Contracts.Persistence
{
    using Valnonex.DWP.Workflows.Contracts.DataContracts.Actions;

    public interface IFlowActionRepository
    {
        FlowActionInfo[] GetActions();
        Dictionary<Guid, LocalizationDataAttribute[]> GetActionsSchemaLocalization();
        Dictionary<Guid, LocalizationDataAttribute[]> GetActionPropertiesSchemaLocalization();
        /// <summary>The released version (fragment) of a XAML workflow; null when it has none.</summary>
        Guid? GetXamlWorkflowReleasedVersionId(Guid xamlWorkflowId);
        /// <summary>The activity type names (assembly-qualified) of the activities.</summary>
        Dictionary<Guid, string> GetActivityTypes(Guid[] activityIds);
    }
}

namespace Valnonex.DWP.Workflows.Contracts.Persistence
{
    /// <summary>Localized strings (the designer stores their ids in property values).</summary>
    public interface IFlowLocalizationRepository
    {
        /// <summary>The string in the current culture (its parents, then English as fallback); null when unknown.</summary>
        LocalizationStringValue GetLocalization(Guid localizationId);
    }
}

namespace Valnonex.DWP.Workflows.Contracts.Versioning
{
    /// <summary>A draft (intermediate version) of a flow: the flow it belongs to, who saved it and the document.</summary>
    public class DWPWorkflowVersionInfo
    {
        public Guid Id { get; set; }
        public Guid Flow { get; set; }
        public Guid User { get; set; }
        public string Document { get; set; }
    }
}

namespace Valnonex.DWP.Workflows.Contracts.Persistence
{
    using System.Data;
    using Valnonex.DWP.Workflows.Contracts.DataContracts;
    using Valnonex.DWP.Workflows.Contracts.Versioning;

    /// <summary>The designer workflows (type DWPWorkflowType, main class DWPWorkflowClassBase).</summary>
    public interface IFlowRepository
    {
        /// <summary>Creates the flow with its document; returns the object id and the id of its main class row.</summary>
        (Guid FlowId, Guid FlowFragmentId) CreateFlow(string name, string document, int integrationContext, string description);
        bool HasFlow(Guid id);
        /// <summary>The flow by object or row id with its released document; columns adds columns the fill action reads.</summary>
        T GetFlow<T>(Guid id, string columns, Action<DataRow, T> fill) where T : FlowInfo, new();
        void UpdateFlowInfo(Guid id, FlowModel flow);
        void HandleLocalizationsAndTranslations(Guid id, LocalizationDataAttribute[] localizations, LocalizationStringValue[] translations);
        void UpdateIntegrationContext(Guid id, int integrationContext);
        void ReleaseFlow(Guid id, FlowXamlInfo flowInfo);
        void SetStatus(Guid id, int status);
    }

    /// <summary>The drafts of the flows (class DWPWorkflowClassIntermediateVersion).</summary>
    public interface IFlowIntermediateRepository
    {
        void Create(Guid flowId, Guid user, string document);
        DWPWorkflowVersionInfo Get(Guid flowId);
        void Update(Guid flowId, DWPWorkflowVersionInfo version);
        void Remove(Guid flowId);
    }
}
