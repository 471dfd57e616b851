/*
 * Declares the workflow (XAML) component operations: lookup and registration, versioning with
 * release and revert, a check-out, save and check-in cycle over pending changes, dependencies and
 * compatibility, localization, and running workflows. Versions are addressed by Guid, except in
 * GetXaml, which uses name plus major and minor numbers. The localized resource sets pass between
 * matching Get and Update pairs.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Valnonex.ServiceRepository.Contracts;
using Valnonex.ServiceRepository.Contracts.DataContracts;
using Valnonex.ServiceRepository.Contracts.Components.Monitoring;
using Valnonex.ServiceRepository.Contracts.Workflows;
using Valnonex.Pandora.Contracts.ConfigurationProject;

namespace Valnonex.ServiceRepository.Contracts.ServiceContracts
{
    public interface IXamlComponentService
    {
        XamlComponentInfo GetComponent(Guid componentId);
        XamlComponentInfo[] GetComponents(ComponentSearchCreteria searchCreteria);
        /// <summary>
        /// Looks up by component name and returns a version Guid, the kind of id GetVersionContent
        /// takes.
        /// </summary>
        Guid GetLastVersionId(string componentName);
        void ClearXamlCache();
        Guid Register(RegisterXamlComponentInfo[] infos);
        WorkflowComponentPropertyInfo[] GetArguments(Guid xamlFragmentId);
        void RegisterVersion(RegisterXamlComponentVersionInfo versionInfo);
        string GetContent(Guid componentId);
        string GetVersionContent(Guid versionId, bool optimizeForRuntime = false);
        void Activate(Guid componentId);
        void Deactivate(Guid componentId);
        XamlComponentPendingChangeInfo[] GetPendingChanges();
        XamlComponentPendingChangeInfo GetComponentPendingChanges(Guid componentId);
        void Delete(Guid objectId);
        void DeleteWithoutValidation(Guid objectId);
        Guid[] GetSystemWorkflows(Guid[] objectIds);
        bool HasComponent(Guid componentId);
        void DeleteVersion(Guid componentId, Guid versionId);
        XamlComponentVersionInfo GetLatestVersion(Guid componentId);
        XamlComponentVersionInfo GetReleasedVersion(Guid componentId);
        XamlComponentVersionInfo GetSpecificVersion(Guid componentId, Guid versionId);
        XamlComponentVersionInfo[] GetVersions(Guid componentId);
        /// <summary>
        /// Takes the component and the version to return to. Both are Guids, so swapping them still
        /// compiles.
        /// </summary>
        void RevertToVersion(Guid componentId, Guid targetVersionId);
        /// <summary>
        /// Releases and undoes releases in batches by component id. ReleaseVersion and
        /// UndoReleaseVersion below name one version explicitly.
        /// </summary>
        void ReleaseCurrentVersions(Guid[] componentsId);
        void UndoReleaseCurrentVersions(Guid[] componentsId);
        void ReleaseVersion(Guid componentId, Guid versionId);
        void UndoReleaseVersion(Guid componentId, Guid versionId);
        XamlComponentWorkerCompatibility CheckCompatibility(Guid workflowObjectId);
        Guid Create(CreateXamlComponentInfo component);
        /// <summary>
        /// CheckOut, SaveChanges, UndoChanges and both CheckIn overloads key the working copy by
        /// component id. GetComponentPendingChanges reads it back as
        /// XamlComponentPendingChangeInfo.
        /// </summary>
        void CheckOut(Guid componentId);
        void CheckIn(Guid componentId);
        void CheckIn(Guid componentId, string comment);
        bool IsFlowLinkedToXamlFlow(Guid componentId);
        void UnlinkFlowFromXamlFlow(Guid componentId);
        void SaveChanges(UpdateXamlComponentInfo component);
        void UndoChanges(Guid componentId, bool forceUndo);
        WorkflowArgumentDescriptor[] GetComponentArguments(Guid componentId);
        Guid[] GetComponentDependencies(Guid componentId);
        Guid[] GetComponentDependedAssemblies(Guid componentId);
        ImageInfo[] GetWorkflowImages();
        WorkflowIntegrationContext[] GetIntegrationContexts();
        /// <summary>
        /// Returns a WorkflowVisualStepLocalizedResourceSet, whose SupportedCultures setter
        /// forwards the cultures into its steps collection. UpdateVisualGroupLocalization takes the
        /// same type back.
        /// </summary>
        WorkflowVisualStepLocalizedResourceSet GetVisualGroupLocalization(Guid componentId);
        void UpdateVisualGroupLocalization(Guid componentId, WorkflowVisualStepLocalizedResourceSet visualGroupLocalizedResourceSet);
        XamlComponentVersionLocalizedResource[] GetComponentLocalizedStrings(Guid componentId);
        XamlComponentVersionLocalizedResource[] GetComponentVersionLocalizedStrings(Guid componentVersionId);
        /// <summary>
        /// This is the set-wide pair for a component's pending strings. The singular pair below
        /// narrows it to one key but still passes the set type.
        /// </summary>
        XamlComponentVersionLocalizedResourceSet GetPendingChangesLocalizedStrings(Guid componentId);
        void UpdatePendingChangesLocalizedStrings(Guid componentId, XamlComponentVersionLocalizedResourceSet localizedResources);
        XamlComponentVersionLocalizedResourceSet GetPendingChangesLocalizedString(Guid componentId, string key);
        void UpdatePendingChangesLocalizedString(Guid componentId, string key, XamlComponentVersionLocalizedResourceSet singleLocalizedResources);
        /// <summary>
        /// The three culture lookups share one shape: each takes LCIDs as ints and returns
        /// SupportedCultureInfo records.
        /// </summary>
        SupportedCultureInfo[] GetMailCultureInfos(int[] lcids);
        SupportedCultureInfo[] GetPortalCultureInfos(int[] lcids);
        SupportedCultureInfo[] GetSupportedCultureInfos(int[] lcids);
        /// <summary>
        /// Finds a version by name plus major and minor numbers, the same pair that
        /// XamlComponentVersionInfo combines into Version.
        /// </summary>
        string GetXaml(string name, int majorVersion, int minorVersion);
        /// <summary>
        /// Returns a Guid. The run-control members below take an instance id and a process id
        /// together.
        /// </summary>
        Guid StartWorkflow(string workflowName, WorkflowArgument[] arguments, ObjectReference[] relatedObjects);
        void ResumeWorkflow(string workflowName, Guid instanceId, Guid processId, string bookmarkName, object inputValue);
        void Cancel(Guid instanceId, Guid processId);
        void Suspend(Guid instanceId, Guid processId, string reason);
        /// <summary>
        /// Suspend and Terminate take a reason string; Cancel and Unsuspend do not.
        /// </summary>
        void Terminate(Guid instanceId, Guid processId, string reason);
        void Unsuspend(Guid instanceId, Guid processId);
    }
}
