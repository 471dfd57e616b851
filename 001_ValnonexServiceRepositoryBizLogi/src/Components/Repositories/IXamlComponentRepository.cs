/*
 * Storage for XAML component records with version-level access. Versions can be reached by id, by
 * name with major and minor numbers, or as the latest or released version. Content, localized
 * strings and visual groups can be read for the component or for one version, and dependency ids
 * for one version.
 */
using System;
using System.Collections.Generic;
using Valnonex.Persistence.Contracts;
using Valnonex.ServiceRepository.BizLogic.Persistence;
using Valnonex.ServiceRepository.Contracts.DataContracts;

namespace Valnonex.ServiceRepository.BizLogic.Components.Repositories
{
    public interface IXamlComponentRepository : IComponentRepository<XamlComponentRecord>, IRepository<XamlComponentRecord>
    {
        void DeleteVersion(Guid componentId, Guid versionId);
        XamlComponentVersionInfo GetByVersion(Guid componentId, Guid targetVersionId);
        XamlComponentVersionInfo GetVersion(string name, int majorVersion, int minorVersion);
        XamlComponentVersionInfo[] GetVersions(Guid componentId);
        /// <summary>
        /// Resolves a fragment id to the id of the component that owns it.
        /// </summary>
        Guid GetComponentId(Guid componentFragmentId);
        void UpdateVersionState(Guid componentId, Guid versionId, ComponentVersionState state);
        string GetContent(Guid componentId);
        string GetVersionContent(Guid componentVersionId);
        XamlComponentVersionInfo GetLatestVersion(Guid componentId);
        XamlComponentVersionInfo GetReleasedVersion(Guid componentId);
        XamlComponentInfo GetComponent(Guid componentId);
        XamlComponentInfo[] GetComponents(ComponentSearchCreteria searchCreteria);
        Guid[] GetDependencies(Guid componentId, Guid versionId);
        WorkflowIntegrationContext[] GetIntegrationContexts();
        WorkflowVisualStepLocalizedResourceSet GetComponentVisualGroup(Guid componentId);
        WorkflowVisualStepLocalizedResourceSet GetComponentVersionVisualGroup(Guid componentComponentId);
        XamlComponentVersionLocalizedResource[] GetLocalizedStrings(Guid componentId);
        XamlComponentVersionLocalizedResource[] GetVersionLocalizedStrings(Guid componentVersionId);
        /// <summary>
        /// These bulk lookups take an array of component ids and return dictionaries keyed by
        /// component id: one maps each to a Guid, the other to a bool flag.
        /// </summary>
        IDictionary<Guid, Guid> GetComponentToCurrentVersionMap(Guid[] componentObjectIds);
        IDictionary<Guid, bool> GetComponentsUseWorkerInfo(Guid[] componentObjectIds);
        bool IsComponentTitleInUse(string title);
    }
}
