/*
 * Manages XAML workflow components in two tiers: a per-user temporary copy in Storage holds work
 * in progress, and Repository holds the committed records with their numbered versions. Create or
 * CheckOut puts a copy in Storage stamped with the current user, and checkout also writes a lock
 * onto the record. SaveChanges and the localization update methods then edit that copy. CheckIn
 * turns the copy into a new version, or into a first registration when no record exists, and
 * AdjustXamlVersionBeforeRegistration moves the copy's localizations into that version and removes
 * it from Storage. Release, undo-release, revert and delete act on Repository records after
 * Validator approves, and most of these paths empty the shared last-version cache through
 * ClearXamlCache.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using Valnonex.BizLogic.Client;
using Valnonex.Common;
using Valnonex.Common.Collections;
using Valnonex.Common.DomainModel;
using Valnonex.Contracts.Platform.Globalization;
using Valnonex.ServiceRepository.BizLogic.Components;
using Valnonex.ServiceRepository.BizLogic.Components.IntermediateStorage;
using Valnonex.ServiceRepository.BizLogic.Components.Repositories;
using Valnonex.ServiceRepository.BizLogic.Components.Xaml;
using Valnonex.ServiceRepository.BizLogic.Persistence;
using Valnonex.ServiceRepository.Common;
using Valnonex.ServiceRepository.Contracts;
using Valnonex.ServiceRepository.Contracts.Components;
using Valnonex.ServiceRepository.Contracts.Components.Monitoring;
using Valnonex.ServiceRepository.Contracts.DataContracts;
using Valnonex.ServiceRepository.Contracts.ServiceContracts;
using Valnonex.ServiceRepository.Contracts.Settings;
using Valnonex.Pandora.Contracts.ConfigurationProject;
using Valnonex.Services.Workflow;
using Valnonex.Workflows.BizLogic.Configuration;
using talnerex.SPS.DataLayer;
using talnerex.SPS.DataLayer.Transaction;
using talnerex.SPS.Licensing;
using talnerex.SPS.Utility.GlobalConfiguration;

namespace Valnonex.ServiceRepository.BizLogic.Services
{
    /// <summary>
    /// Serves both the public component contract and the package-import extension; the import entry
    /// points reuse the same create, checkout, save and check-in paths as interactive callers, so
    /// validation and XAML adjustment run for imported components as well.
    /// </summary>
    public class XamlComponentService : IXamlComponentService, IImportXamlComponentExtention
    {
        private readonly IObjectRecordFactory _recordFactory;
        private readonly IUserProvider _userProvider;
        private readonly IBinaryComponentRepository _binaryComponentRepository;
        private readonly XamlComponentVersionManager _versionManager;

        /// <summary>
        /// Maps a component name to the version id GetLastVersionId last resolved for it. Entries
        /// are never updated in place: whole-cache clears are the only way stale ids leave, which
        /// is why each release, delete, revert and check-in path calls ClearXamlCache.
        /// </summary>
        private readonly CacheObservableDictionary<String, VersionCacheEntry> _lastVersionsCache;
        private readonly ISolutionBuilderChangeObserverFabric _solutionBuilderChangeSessionServiceFabric;
        public IXamlComponentRepository Repository { get; set; }
        public IFlowComponentRepository FlowComponentRepository { get; set; }
        public IStorageManager Storage { get; set; }
        public IXamlComponentValidator Validator { get; set; }
        public IGlobalConfiguration GlobalConfiguration { get; set; }

        /// <summary>
        /// Created once in the constructor and used for every conversion between contracts, storage
        /// objects and repository records; several calls pass an existing target so the adapter
        /// fills that object rather than creating a new one.
        /// </summary>
        private ITypeAdapter Adapter { get; }

        /// <summary>
        /// Read afresh from the user provider on each access, so ownership checks against Storage
        /// compare with whoever is calling at that moment.
        /// </summary>
        private Guid CurrentUser => _userProvider.GetCurrentUser();

        private IRepositoryResourceService ResourcesService { get; }

        public XamlComponentService(IXamlComponentRepository repository, IStorageManager storage,
            IXamlComponentValidator validator, IObjectRecordFactory recordFactory,
            IUserProvider userProvider, IGlobalConfiguration globalConfiguration,
            IRepositoryResourceService resourcesService, IBinaryComponentRepository binaryComponentRepository,
            IFlowComponentRepository designerComponentRepository, XamlComponentVersionManager versionManager,
            ISolutionBuilderChangeObserverFabric solutionBuilderChangeSessionServiceFabric,ICacheProvider cacheProvider)
        {
            _recordFactory = recordFactory;
            _userProvider = userProvider;
            _binaryComponentRepository = binaryComponentRepository;
            Repository = repository;
            FlowComponentRepository = designerComponentRepository;
            Storage = storage;
            Validator = validator;
            GlobalConfiguration = globalConfiguration;
            ResourcesService = resourcesService;
            _versionManager = versionManager;
            _solutionBuilderChangeSessionServiceFabric = solutionBuilderChangeSessionServiceFabric;

            Adapter = TypeAdapterFactory.CreateAdapter();
            // The cache dictionary comes from the cache provider under a name built from this
            // class name plus a suffix, which keeps its entries apart from other dictionaries the
            // provider hands out.
            _lastVersionsCache = cacheProvider.CreateDictionary<string, VersionCacheEntry>(nameof(XamlComponentService) + "_LastVersionsCache");
        }

        /// <summary>
        /// Missing components raise ComponentNotFoundException rather than returning null; found
        /// ones get their version and icon URIs filled before being returned.
        /// </summary>
        public XamlComponentInfo GetComponent(Guid componentId)
        {
            var component = Repository.GetComponent(componentId);
            if (component == null)
            {
                throw new ComponentNotFoundException {ComponentId = componentId};
            }
            var result = component;

            NormalizeXamlComponent(result);
            return result;
        }

        public XamlComponentInfo[] GetComponents(ComponentSearchCreteria searchCreteria)
        {
            var components = Repository.GetComponents(searchCreteria);
            NormalizeXamlComponents(components);
            return components;
        }

        /// <summary>
        /// Resolves a component name to a version id, preferring the released version over the
        /// current one. Example: a component with released version R and current version C yields R
        /// and caches it under its name, so later calls return R without a repository query until
        /// the cache is cleared.
        /// </summary>
        public Guid GetLastVersionId(string componentName)
        {
            if (String.IsNullOrEmpty(componentName))
            {
                throw new Exception("XAML Component name can't be null or empty.");
            }
            VersionCacheEntry version;
            if (_lastVersionsCache.TryGetValue(componentName, out version))
            {
                return version.Id;
            }
            // The search is by name and only the first match is used; an empty or null result
            // throws a plain Exception naming the component.
            var comps = GetComponents(new ComponentSearchCreteria {Name = componentName});
            if (comps == null || comps.Length == 0)
            {
                throw new Exception("XAML Component '" + componentName + "' not found.");
            }
            // The assignment expression stores the new entry and returns its Id in one step, so
            // the cached value and the returned value are the same object.
            return (_lastVersionsCache[componentName] = new VersionCacheEntry
                                                        {
                                                            Id = ((comps[0].ReleasedVersion) != null)
                                                                ? comps[0].ReleasedVersion.Id
                                                                : comps[0].CurrentVersion.Id
                                                        }).Id;
        }

        private sealed class VersionCacheEntry
        {
            public Guid Id { get; set; }
        }

        public void ClearXamlCache()
        {
            _lastVersionsCache.Clear();
        }

        /// <summary>
        /// Registers each entry in order and returns only the last record's id, or Guid.Empty when
        /// the array is empty; ids of earlier entries are not returned.
        /// </summary>
        public Guid Register(RegisterXamlComponentInfo[] infos)
        {
            XamlComponentRecord result = null;
            foreach (var componentInfo in infos)
            {
                result = Register(componentInfo, Guid.Empty, "");
            }
            return result != null ? result.Id : Guid.Empty;
        }

        /// <summary>
        /// Maps a fragment id to its component id, loads the committed XAML for that component, and
        /// projects each declared argument to name, direction and type name. The scope is disposed
        /// after the array is built.
        /// </summary>
        public WorkflowComponentPropertyInfo[] GetArguments(Guid xamlFragmentId)
        {
            Guid componentId = Repository.GetComponentId(xamlFragmentId);
            using (var activityScope = new DynamicActivityScope(Repository.GetContent(componentId)))
            {
                return activityScope.Manager.GetArguments()
                    .Select(arg => new WorkflowComponentPropertyInfo
                                   {
                                       Name = arg.Name,
                                       Direction = arg.Direction,
                                       TypeName = arg.TypeName
                                   })
                    .ToArray();
            }
        }

        /// <summary>
        /// Validates, builds a new record whose version 0 carries the XAML, comment, diagram and
        /// dependencies, adjusts that XAML, and adds the record to Repository. Any exception along
        /// the way is rethrown as a ComponentException carrying only the original message.
        /// </summary>
        internal XamlComponentRecord Register(RegisterXamlComponentInfo componentInfo, Guid id, string comment)
        {
            try
            {
                Guid[] dependencies;

                Validator.CanRegisterComponent(componentInfo);
                // Dependencies are resolved from the XAML before the record exists so the factory
                // callback below can attach them to version 0.
                Validator.CheckDependencies(componentInfo.Xaml, true, out dependencies);

                var component = componentInfo;
                // The factory callback fills the new record: the adapter copies the component
                // fields, then the first version receives the XAML, comment, diagram and
                // dependency ids, and AdjustXamlVersionBeforeRegistration may rewrite that XAML
                // before the record is stored.
                var record =
                    _recordFactory.CreateRecord<XamlComponentRecord>(c =>
                        {
                            Adapter.Adapt(component, c);

                            XamlComponentVersionRecord version = c.GetVersion(0);
                            version.Xaml = component.Xaml;
                            version.Comment = comment;
                            version.Diagram = component.Diagram;
                            c.SetVersionDependencies(version, dependencies);
                            AdjustXamlVersionBeforeRegistration(version, c);
                        });
                // Applies the id chosen by the caller; the bulk Register above passes Guid.Empty,
                // while the import and check-in paths pass the id of the temporary copy.
                record.ChangeCurrentIdentity(id);

                // The thread's culture and UI culture are switched to culture id 9 only for
                // Repository.Add and restored in the finally block, so the caller's cultures come
                // back even when Add throws.
                CultureInfo initialCulture = Thread.CurrentThread.CurrentCulture;
                CultureInfo initialUICulture = Thread.CurrentThread.CurrentUICulture;
                try
                {
                    Thread.CurrentThread.CurrentCulture = new CultureInfo(9);
                    Thread.CurrentThread.CurrentUICulture = new CultureInfo(9);
                    Repository.Add(ref record);
                }
                finally
                {
                    Thread.CurrentThread.CurrentCulture = initialCulture;
                    Thread.CurrentThread.CurrentUICulture = initialUICulture;
                }

                return record;
            }
            catch (Exception ex)
            {
                throw new ComponentException(ex.Message);
            }
        }

        /// <summary>
        /// UpdatePendingChangesLocalizedStrings requires a temporary copy owned by the current
        /// user, so an empty copy is created first when Storage has none for this id. Register then
        /// reads that copy back through AdjustXamlVersionBeforeRegistration.
        /// </summary>
        void IImportXamlComponentExtention.Register(ExportXamlComponentInfo componentInfo)
        {
            if (!Storage.Has(componentInfo.Id))
            {
                CreateInternal(new XamlComponent {Id = componentInfo.Id});
            }
            UpdatePendingChangesLocalizedStrings(componentInfo.Id, componentInfo.Resources);
            UpdateVisualGroupLocalization(componentInfo.Id, componentInfo.VisualGroupInfo);
            Register(Adapter.Adapt<ExportXamlComponentInfo, RegisterXamlComponentInfo>(componentInfo), componentInfo.Id,
                "Import Package");
        }

        /// <summary>
        /// Follows the interactive order: checkout creates the temporary copy and locks the record,
        /// the resource and visual-group updates and SaveChanges edit that copy, and CheckIn turns
        /// it into a new version with the comment "Import package".
        /// </summary>
        void IImportXamlComponentExtention.RegisterVersion(ExportXamlComponentInfo componentInfo)
        {
            CheckOut(componentInfo.Id);
            UpdatePendingChangesLocalizedStrings(componentInfo.Id, componentInfo.Resources);
            UpdateVisualGroupLocalization(componentInfo.Id, componentInfo.VisualGroupInfo);
            SaveChanges(Adapter.Adapt<ExportXamlComponentInfo, UpdateXamlComponentInfo>(componentInfo));
            CheckIn(componentInfo.Id, "Import package");
        }

        /// <summary>
        /// Prepares a version's XAML before it is stored: adds any arguments the integration
        /// context requires, records the version's component id inside the XAML when it differs
        /// from the id already there, and pulls localizations from the matching temporary copy. The
        /// XAML is serialized again only when the scope reports a change.
        /// </summary>
        private void AdjustXamlVersionBeforeRegistration(XamlComponentVersionRecord version, XamlComponentRecord component)
        {
            using (var activityScope = new DynamicActivityScope(version.Xaml))
            {
                Guid xamlComponentId = activityScope.GetComponentId();

                var wasChanged = AdjustArguments(activityScope, component.IntegrationContext);

                // When the XAML carries no component id, there is no id to compare or to look up
                // in Storage, so only the argument adjustment can mark the XAML as changed.
                if (xamlComponentId != Guid.Empty)
                {
                    if (version.ComponentId != xamlComponentId)
                    {
                        // Need to add the present id so we can recognize 
                        // in case we get a request with the new id for this xaml
                        activityScope.AddComponentId(version.ComponentId);
                        wasChanged = true;
                    }

                    //Try to resolve temp component with this id
                    StorageObject storageObject = Storage.Get(xamlComponentId);
                    // The id from the XAML is tried first; the version's own component id is tried
                    // only when that lookup fails and the two ids differ.
                    if (storageObject == null && version.ComponentId != xamlComponentId)
                    {
                        storageObject = Storage.Get(version.ComponentId);
                    }
                    // Whatever is found is removed from Storage even when its object is not a
                    // XamlComponent, so the temporary copy ends here once its resources have been
                    // copied into the version.
                    if (storageObject != null)
                    {
                        XamlComponent xamlComponent = storageObject.Object as XamlComponent;
                        if (xamlComponent != null)
                        {
                            if (xamlComponent.VisualLocalizedResourceSet != null)
                            {
                                CreateVisualizationGroupFromStorage(component, xamlComponent.VisualLocalizedResourceSet, version);
                            }
                            if (xamlComponent.LocalizedStringsResource != null)
                            {
                                CreateLocalizationsFromStorage(component, xamlComponent.LocalizedStringsResource, version);
                            }
                        }
                        Storage.Remove(storageObject);
                    }
                }

                // Example: a version whose XAML already holds its own component id and every
                // required argument skips Save, so its original text is stored unchanged.
                if (wasChanged)
                {
                    version.Xaml = activityScope.Manager.Save();
                }
            }
        }

        /// <summary>
        /// Finds the first configuration whose Value equals the component's integration context and
        /// adds each of its arguments the XAML lacks. Returns true if any AddMissingInputArgument
        /// call reported a change; with no matching configuration nothing is added and false is
        /// returned.
        /// </summary>
        private static bool AdjustArguments(DynamicActivityScope activityScope, int integrationContext)
        {
            var wasChanged = false;
            IntegrationContextConfiguration[] configurations = IntegrationContextConfigurationManager.GetConfigurations();
            foreach (IntegrationContextConfiguration context in configurations)
            {
                if (context != null && context.Value == integrationContext && context.Arguments != null)
                {
                    foreach (IntegrationContextArgument requiredArg in context.Arguments)
                    {
                        ArgumentDirection argumentDirection;
                        // Only In and InOut map directly; every other configured direction becomes
                        // Out.
                        switch (requiredArg.Direction)
                        {
                            case IntegrationContextArgumentDirection.In:
                                argumentDirection = ArgumentDirection.In;
                                break;
                            case IntegrationContextArgumentDirection.InOut:
                                argumentDirection = ArgumentDirection.InOut;
                                break;
                            default:
                                argumentDirection = ArgumentDirection.Out;
                                break;
                        }
                        wasChanged |= activityScope.AddMissingInputArgument(requiredArg.Name, argumentDirection,
                            requiredArg.Type);
                    }
                    // Stops at the first matching configuration, so later configurations with the
                    // same Value are ignored.
                    break;
                }
            }
            return wasChanged;
        }

        public void RegisterVersion(RegisterXamlComponentVersionInfo versionInfo)
        {
            Guid[] dependencies;
            // Dependencies are checked before the record is loaded, so a version with unresolved
            // dependencies fails before Repository is queried.
            Validator.CheckDependencies(versionInfo.Xaml, true, out dependencies);

            XamlComponentRecord component = Repository.Get(versionInfo.ComponentId);
            RegisterVersionInternal(versionInfo, component, dependencies);
        }

        /// <summary>
        /// The temporary copy is returned only to the user who owns it; everyone else, including
        /// callers without a copy, gets the committed XAML from Repository.
        /// </summary>
        public string GetContent(Guid componentId)
        {
            StorageObject storageObject = Storage.Get(componentId);
            if (storageObject != null && storageObject.UserId == CurrentUser)
            {
                return ((XamlComponent) storageObject.Object).Xaml;
            }
            return Repository.GetContent(componentId);
        }

        public string GetVersionContent(Guid versionId, bool optimizeForRuntime = false)
        {
            var xaml = Repository.GetVersionContent(versionId);
            // With optimizeForRuntime set, the stored XAML goes through
            // XamlCleaner.StripSapContent with the version id before being returned; otherwise it
            // comes back exactly as stored.
            return optimizeForRuntime ? XamlCleaner.StripSapContent(xaml, versionId) : xaml;
        }

        public void Activate(Guid componentId)
        {
            // Activation only moves the component into the Activating state; the record is not
            // changed when the validator refuses.
            if (Validator.CanActivate(Repository.TypeId, componentId))
            {
                Repository.UpdateState(componentId, ComponentState.Activating);
            }
        }

        public void Deactivate(Guid componentId)
        {
            // Unlike Activate, the full record is loaded first, so an unknown id throws
            // ComponentNotFoundException before validation runs.
            XamlComponentRecord component = GetAndCheckComponent(componentId);
            if (Validator.CanDeactivate(component))
            {
                component.State = ComponentState.Deactivated;
                Repository.Modify(ref component);
            }
        }

        public XamlComponentPendingChangeInfo[] GetPendingChanges()
        {
            // Lists every temporary copy owned by the current user, converted to pending-change
            // descriptions; copies owned by other users are not included.
            var temporaryComponents = Storage.GetUserComponents(CurrentUser);
            var result =
                temporaryComponents.Select(
                    tc => Adapter.Adapt<XamlComponent, XamlComponentPendingChangeInfo>(tc.Object as XamlComponent));
            return result.ToArray();
        }

        /// <summary>
        /// Looks the copy up by id without checking which user owns it, and throws
        /// ComponentNotFoundException when no copy exists.
        /// </summary>
        public XamlComponentPendingChangeInfo GetComponentPendingChanges(Guid componentId)
        {
            var temporaryComponent = Storage.Get(componentId);
            if (temporaryComponent == null)
            {
                throw new ComponentNotFoundException {ComponentId = componentId};
            }
            return Adapter.Adapt<XamlComponent, XamlComponentPendingChangeInfo>(temporaryComponent.Object as XamlComponent);
        }

        /// <summary>
        /// Removes any temporary copy first, then removes the record inside a transaction scope
        /// that commits only when Complete is reached; the cache is cleared afterwards so name
        /// lookups cannot return the deleted component's ids.
        /// </summary>
        public void Delete(Guid objectId)
        {
            XamlComponentRecord component = GetAndCheckComponent(objectId);

            if (Validator.CanDelete(component))
            {
                StorageObject storageObject = Storage.Get(objectId);
                if (storageObject != null)
                {
                    Storage.Remove(storageObject);
                }
                using (var scope = new SPSTransactionScope())
                {
                    Repository.Remove(component);
                    scope.Complete();
                }

                ClearXamlCache();
            }
        }

        /// <summary>
        /// Follows the same removal order as Delete but skips the CanDelete check; an unknown id
        /// still throws through GetAndCheckComponent.
        /// </summary>
        public void DeleteWithoutValidation(Guid objectId)
        {
            XamlComponentRecord component = GetAndCheckComponent(objectId);
            StorageObject storageObject = Storage.Get(objectId);
            if (storageObject != null)
            {
                Storage.Remove(storageObject);
            }
            using (var scope = new SPSTransactionScope())
            {
                Repository.Remove(component);
                scope.Complete();
            }

            ClearXamlCache();
        }

        public Guid[] GetSystemWorkflows(Guid[] objectIds)
        {
            // Loads rows of the component base class filtered to System = 1 and to the given
            // object ids, and returns their ObjectId column, so ids of non-system components are
            // dropped from the result.
            DataTable table = FragmentRequestBase.SimpleLoad(
                SPSDataEngineSchemaReader.ClassGetIDFromName("PLSLComponentClassBase"),
                "[Expression-ObjectID] as ObjectId, System",
                "System = 1 And " + AsqlHelper.BuildInCondition("[Expression-ObjectID]", objectIds));
            return
                table.Rows.Cast<DataRow>().Select(row => (Guid) row["ObjectId"]).ToArray();
        }

        public bool HasComponent(Guid componentId)
        {
            return Repository.Has(componentId);
        }

        public void DeleteVersion(Guid componentId, Guid versionId)
        {
            XamlComponentRecord component = GetAndCheckComponent(componentId);
            if (Validator.CanDeleteVersion(component, versionId))
            {
                Repository.DeleteVersion(componentId, versionId);
                ClearXamlCache();
            }
        }

        public XamlComponentVersionInfo GetLatestVersion(Guid componentId)
        {
            XamlComponentVersionInfo info = Repository.GetLatestVersion(componentId);
            // The lookup result is wrapped in a one-element array; a null result is skipped by the
            // normalization filter and returned as null.
            NormalizeXamlComponentVersion(new[] {info});
            return info;
        }

        public XamlComponentVersionInfo GetReleasedVersion(Guid componentId)
        {
            XamlComponentVersionInfo info = Repository.GetReleasedVersion(componentId);
            NormalizeXamlComponentVersion(new[] { info });
            return info;
        }

        public XamlComponentVersionInfo GetSpecificVersion(Guid componentId, Guid versionId)
        {
            XamlComponentVersionInfo info = Repository.GetByVersion(componentId, versionId);
            NormalizeXamlComponentVersion(new[] { info });
            return info;
        }

        public XamlComponentVersionInfo[] GetVersions(Guid componentId)
        {
            XamlComponentVersionInfo[] info = Repository.GetVersions(componentId);
            NormalizeXamlComponentVersion(info);
            return info;
        }

        /// <summary>
        /// Replaces the user's pending copy with the content of an older version: the existing
        /// temporary copy is reused, or the component is checked out first. Nothing happens when
        /// the validator refuses the revert.
        /// </summary>
        public void RevertToVersion(Guid componentId, Guid targetVersionId)
        {
            XamlComponentRecord component = GetAndCheckComponent(componentId);
            if (!Validator.CanRevertToVersion(component, targetVersionId, false))
            {
                return;
            }

            StorageObject storageObject = Storage.Get(componentId) ?? CheckOutInternal(componentId, component);
            var xamlComponent = (XamlComponent) storageObject.Object;
            // The adapter first refreshes the copy's fields from the repository record into the
            // same XamlComponent instance, and the two lines after GetVersion then overwrite its
            // diagram and XAML with the target version's.
            storageObject.Object = Adapter.Adapt<XamlComponentRecord, XamlComponent>(component, xamlComponent);

            XamlComponentVersionRecord version = component.GetVersion(targetVersionId);
            xamlComponent.Diagram = version.Diagram;
            xamlComponent.Xaml = version.Xaml;
            // Only the temporary copy changes; the repository record keeps its versions, and the
            // reverted content becomes a new version only after a later CheckIn.
            Storage.Modify(ref storageObject);
            ClearXamlCache();
        }

        public void ReleaseCurrentVersions(Guid[] componentsId)
        {
            if (componentsId == null || componentsId.Length == 0)
            {
                return;
            }
            // Each component id is mapped to its current version id; ReleaseVersion then handles
            // each pair, and an exception from one pair stops the loop with earlier pairs already
            // released.
            IDictionary<Guid, Guid> repositoryRecords = Repository.GetComponentToCurrentVersionMap(componentsId);
            foreach (KeyValuePair<Guid, Guid> pair in repositoryRecords)
            {
                ReleaseVersion(pair.Key, pair.Value);
            }

            ClearXamlCache();
        }

        public void UndoReleaseCurrentVersions(Guid[] componentsId)
        {
            if (componentsId == null || componentsId.Length == 0)
            {
                return;
            }
            // Mirrors ReleaseCurrentVersions, undoing the release of each component's current
            // version.
            IDictionary<Guid, Guid> repositoryRecords = Repository.GetComponentToCurrentVersionMap(componentsId);
            foreach (KeyValuePair<Guid, Guid> pair in repositoryRecords)
            {
                UndoReleaseVersion(pair.Key, pair.Value);
            }

            ClearXamlCache();
        }

        /// <summary>
        /// Marks a version as released and the component as activated, after checking worker
        /// compatibility. Timestamps use one UTC instant so LastActivation and PublishedDate match,
        /// and observers are told the released version changed.
        /// </summary>
        public void ReleaseVersion(Guid componentId, Guid versionId)
        {
            var comp = GetAndCheckComponent(componentId);
            if (Validator.CanRelease(comp, versionId))
            {
                var releaseVersion = comp.GetVersion(versionId);
                // The validator may approve a version id the record does not hold; this check
                // turns that case into a VersionException carrying both ids.
                if (releaseVersion == null)
                {
                    throw new VersionException(
                        GetResourceString("VersionDoesNotBelongToComponent"))
                              {
                                  VersionId = versionId,
                                  ComponentId = componentId
                              };
                }
                // A first release sets UseWorkflowWorker from the XAML's compatibility without
                // throwing; later releases leave the flag unchanged but throw if the component
                // uses the worker and the new XAML is not compatible.
                if (comp.ReleasedVersionId == Guid.Empty)
                {
                    CheckAndAdjustWorkerCompatibility(comp, releaseVersion.Xaml, true, false);
                }
                else
                {
                    CheckAndAdjustWorkerCompatibility(comp, releaseVersion.Xaml, false, true);
                }
                // Example: with no earlier release, releasing version V sets ReleasedVersionId to
                // V.Id, state to Activated and LastActivationStatus to success, then saves the
                // record in one Modify call.
                releaseVersion.State = ComponentVersionState.Released;
                comp.ReleasedVersionId = releaseVersion.Id;
                DateTime now = DateTime.UtcNow;
                comp.State = ComponentState.Activated;
                releaseVersion.LastActivation = now;
                releaseVersion.LastActivationStatus = ProcessActivationState.Sucess;
                releaseVersion.PublishedDate = now;

                Repository.Modify(ref comp);

                // The type name of the repository type id is passed to every change observer
                // together with the property name ReleasedVersion.
                var typeName = SPSDataEngineSchemaReader.TypeGetNameFromID(Repository.TypeId);
                _solutionBuilderChangeSessionServiceFabric.ForEach(o =>
                    o.UpdateFragment(componentId, typeName, comp.Id, XamlComponentRecord.PLSLXamlComponentClassBase,
                        false, nameof(XamlComponentInfo.ReleasedVersion)));

                ClearXamlCache();
            }
        }

        /// <summary>
        /// Reverts a release so the version returns to Committed and the previous release, if any,
        /// becomes the released version again. Without an earlier release the component is
        /// deactivated when the validator allows; otherwise the earlier version's XAML is checked
        /// for worker compatibility, throwing on regression.
        /// </summary>
        public void UndoReleaseVersion(Guid componentId, Guid versionId)
        {
            // The previous release is looked up before validation because the validator needs it
            // to decide whether the undo is allowed.
            Guid prevReleaseVersionId = _versionManager.GetPreviousReleasedVersion(componentId, versionId);
            var comp = GetAndCheckComponent(componentId);
            bool canUndo = Validator.CanUndoRelease(componentId, versionId, prevReleaseVersionId, false);
            if (canUndo)
            {
                Repository.UpdateVersionState(componentId, versionId, ComponentVersionState.Committed);
                comp.ReleasedVersionId = prevReleaseVersionId;
                // When no earlier release exists but deactivation is refused, control falls to the
                // else branch and GetVersionContent is called with Guid.Empty.
                if (prevReleaseVersionId == Guid.Empty && Validator.CanDeactivate(comp, false))
                {
                    comp.State = ComponentState.Deactivated;
                }
                else
                {
                    string xaml = GetVersionContent(prevReleaseVersionId);
                    CheckAndAdjustWorkerCompatibility(comp, xaml, false, true);
                }
                Repository.Modify(ref comp);
            }
            else if (comp?.CurrentVersion?.State == ComponentVersionState.Committed && prevReleaseVersionId != Guid.Empty)
            {
                // When this version cannot be undone but the current version is merely committed,
                // the undo moves on to the previous release. Example: releases V1 and V2 with
                // current V3 committed: a refused undo on V3 retries with V2 and repeats until an
                // undo succeeds or no earlier release remains.
                UndoReleaseVersion(componentId, prevReleaseVersionId);
            }

            ClearXamlCache();
        }

        public XamlComponentWorkerCompatibility CheckCompatibility(Guid workflowObjectId)
        {
            // Identity fields come from the component info, and compatibility is computed from its
            // committed XAML, so a pending copy in Storage is not considered.
            XamlComponentInfo comp = Repository.GetComponent(workflowObjectId);

            var result = new XamlComponentWorkerCompatibility
                         {
                             Id = comp.Id,
                             Title = comp.Title,
                             Name = comp.Name
                         };

            string xaml = Repository.GetContent(workflowObjectId);
            CheckCompatibility(result, xaml);

            return result;
        }

        /// <summary>
        /// adjust writes the compatibility result into UseWorkflowWorker as 1 or 0;
        /// throwIfRegression raises SetExecutionEngineFailed with the titles of incompatible
        /// activities when the component currently uses the worker and the XAML is not compatible.
        /// </summary>
        private void CheckAndAdjustWorkerCompatibility(XamlComponentRecord component, string xaml, bool adjust,
            bool throwIfRegression)
        {
            var compatibility = new XamlComponentWorkerCompatibility();
            CheckCompatibility(compatibility, xaml);

            // Details quote each incompatible component title and join them with commas.
            if (throwIfRegression && component.UseWorkflowWorker == 1 && !compatibility.WorkerCompatible)
            {
                throw new ComponentException(GetResourceString("SetExecutionEngineFailed"))
                {
                    ComponentId = component.Id,
                    Details =
                        String.Join(", ",
                            compatibility.IncompatibleComponents.Select(s => "\"" + s.Title + "\""))
                };
            }
            if (adjust)
            {
                component.UseWorkflowWorker = compatibility.WorkerCompatible ? 1 : 0;
            }
        }

        /// <summary>
        /// Looks up the binary activity components whose type matches any activity type used in the
        /// XAML and records the ones not marked worker compatible. When the XAML uses no activity
        /// types, the compatibility object keeps the values it was created with.
        /// </summary>
        private void CheckCompatibility(XamlComponentWorkerCompatibility compatibility, string xaml)
        {
            using (var activityScope = new DynamicActivityScope(xaml))
            {
                var allActivitiesType = activityScope.Manager.GetAllActivitiesType();
                if (allActivitiesType?.Length > 0)
                {
                    // Each distinct type name becomes a like condition with its single quotes
                    // doubled, and the conditions are joined with OR. Example: types A and B'C
                    // produce like '%A%' OR like '%B''C%'.
                    var activityCondition = allActivitiesType.Distinct().Select(
                        type => "(T(PLSLBinaryComponentClassBase).Type like '%" + type.Replace("'", "''") + "%')").ToArray();
                    var binaryComps = _binaryComponentRepository.GetComponents(new AdvancedComponentSearchCreteria
                                                                               {
                                                                                   Type = ComponentType.Activity,
                                                                                   AdditionalFilter =
                                                                                       String.Join(" OR ",
                                                                                           activityCondition)
                                                                               });
                    compatibility.IncompatibleComponents = binaryComps.Where(b => !b.WorkerCompatible).ToArray();
                    // The XAML counts as compatible exactly when no matched binary component is
                    // incompatible, so matched components that are all compatible, or no matches
                    // at all, give true.
                    compatibility.WorkerCompatible = compatibility.IncompatibleComponents.Length == 0;
                }
            }
        }

        public Guid Create(CreateXamlComponentInfo component)
        {
            // A refused creation returns Guid.Empty rather than throwing; otherwise the id of the
            // new temporary copy is returned, with resources copied from FromComponentId when that
            // id is set.
            if (Validator.CanCreate(component))
            {
                StorageObject storageObject = CreateInternal(
                    Adapter.Adapt<RegisterXamlComponentInfo, XamlComponent>(component),
                    component.FromComponentId);

                return storageObject.Id;
            }
            return Guid.Empty;
        }

        public void CheckOut(Guid componentId)
        {
            CheckOutInternal(componentId);
        }

        public void CheckIn(Guid componentId)
        {
            CheckIn(componentId, "");
        }

        /// <summary>
        /// Turns the caller's temporary copy into committed data: a new version when a record
        /// exists, or a first registration otherwise. Throws when no copy exists; the copy is not
        /// checked for ownership here.
        /// </summary>
        public void CheckIn(Guid componentId, string comment)
        {
            StorageObject storageObject = Storage.Get(componentId);
            if (storageObject == null)
            {
                throw new Exception(GetResourceString("NothingToCheck"));
            }

            var component = (XamlComponent) storageObject.Object;
            XamlComponentRecord record = Repository.Get(componentId);
            Guid[] dependencies;
            // Dependencies are read once with the flag false to feed the integration-context
            // check, then read again with true inside the condition below, where the result
            // decides whether the version is registered.
            Validator.CheckDependencies(component.Xaml, false, out dependencies);
            Validator.CheckIntegrationContext(component, dependencies, true);

            if (record != null)
            {
                // The integration context is copied onto the record before RegisterVersionInternal
                // so AdjustArguments adds the arguments of the new context.
                record.IntegrationContext = component.IntegrationContext;

                Guid[] realDependencies;
                if (Validator.CanCheckIn(record) &&
                    Validator.CheckDependencies(component.Xaml, true, out realDependencies))
                {
                    var info = Adapter.Adapt<XamlComponent, RegisterXamlComponentVersionInfo>(component);
                    info.Comment = comment;
                    RegisterVersionInternal(info, record, realDependencies);

                    // The lock is cleared on the in-memory record, and the Modify that follows
                    // saves it together with the fields the adapter copies from the temporary
                    // copy.
                    ResetLock(record);

                    var recordToModify = Adapter.Adapt(component, record);
                    Repository.Modify(ref recordToModify);
                }
            }
            else
            {
                // With no record yet, the copy's id becomes the new record's id, so links made
                // while it was pending keep pointing at the same id.
                var info = Adapter.Adapt<XamlComponent, RegisterXamlComponentInfo>(component);
                if (Validator.CanRegisterComponent(info))
                {
                    Register(info, component.Id, comment);
                }
            }

            ClearXamlCache();
        }

        public bool IsFlowLinkedToXamlFlow(Guid componentId)
        {
            return FlowComponentRepository.GetFlowByXaml(componentId) != null;
        }

        /// <summary>
        /// The unlink runs inside a BizLogicSecurityContext, and the component is renamed only when
        /// the repository reports that a link was removed.
        /// </summary>
        public void UnlinkFlowFromXamlFlow(Guid componentId)
        {
            using (new BizLogicSecurityContext())
            {
                if (FlowComponentRepository.TryUnlinkFlowFromXaml(componentId))
                {
                    RenameComponent(componentId);
                }
            }
        }

        /// <summary>
        /// Appends increasing numbers to the original title until Repository reports the title
        /// unused. Example: title Approval becomes Approval1, or Approval2 if Approval1 is taken;
        /// the base is read once, so suffixes never pile up as Approval12.
        /// </summary>
        private void RenameComponent(Guid componentId)
        {
            int position = 1;
            XamlComponentRecord record = GetAndCheckComponent(componentId);
            string name = record.Title;
            do
            {
                record.Title = $"{name}{position++}";
            } while (Repository.IsComponentTitleInUse(record.Title));
            Repository.Modify(ref record);
        }

        /// <summary>
        /// Adds a step record to the given version for each visual step in the temporary set, fills
        /// its fields and localizations, and saves the component once after all steps. An empty set
        /// changes nothing and skips the save.
        /// </summary>
        private void CreateVisualizationGroupFromStorage(XamlComponentRecord component, WorkflowVisualStepLocalizedResourceSet @group, XamlComponentVersionRecord componentVer = null)
        {

            if (@group.VisualSteps.Count > 0)
            {
                foreach (var step in group.VisualSteps)
                {
                    var visualStepRecord = component.CreateVersionStep(componentVer);
                    // An empty step name is filled from its localizations: an entry with culture
                    // id 9 wins and ends the search; otherwise the last entry with culture id 7 is
                    // used, and the name stays empty when neither is present.
                    if (string.IsNullOrEmpty(step.Entity.Name))
                    {
                        var name = string.Empty;
                        foreach (var localization in step.ResourceLocalizations)
                        {
                            if (localization.Culture == 9)
                            {
                                name = localization.Localization.Name;
                                break;
                            }
                            if (localization.Culture == 7)
                            {
                                name = localization.Localization.Name;
                            }
                        }

                        step.Entity.Name = name;
                    }
                    Adapter.Adapt(step.Entity, visualStepRecord);
                    component.UpdateStepLocalization(step, visualStepRecord);
                }
                
                Repository.Modify(ref component);
            }
        }

        /// <summary>
        /// Same pattern as the visual steps, applied to localized strings: one resource record per
        /// entry on the given version, an empty value filled by the same culture preference, and a
        /// single save after the loop.
        /// </summary>
        private void CreateLocalizationsFromStorage(XamlComponentRecord component, XamlComponentVersionLocalizedResourceSet localizationResources, XamlComponentVersionRecord componentVer = null)
        {
            if (localizationResources.VersionLocalizedStrings.Count > 0)
            {
                foreach (var resource in localizationResources.VersionLocalizedStrings)
                {
                    var resourceRecord = component.CreateVersionResource(componentVer);
                    if (string.IsNullOrEmpty(resource.Entity.Value))
                    {
                        var value = string.Empty;
                        foreach (var localization in resource.ResourceLocalizations)
                        {
                            if (localization.Culture == 9)
                            {
                                value = localization.Localization.Value;
                                break;
                            }
                            if (localization.Culture == 7)
                            {
                                value = localization.Localization.Value;
                            }
                        }
                        // A localization whose Value is null would leave the entity null, so it is
                        // turned into an empty string here.
                        resource.Entity.Value = value ?? string.Empty;
                    }
                    Adapter.Adapt(resource.Entity, resourceRecord);
                    component.UpdateVersionLocalization(resource, resourceRecord);
                }
                Repository.Modify(ref component);
            }
        }

        /// <summary>
        /// Clears the lock on the in-memory record only; it takes effect when the caller saves the
        /// record.
        /// </summary>
        private static void ResetLock(XamlComponentRecord component)
        {
            component.Lock = null;
        }

        /// <summary>
        /// Writes an update into the current user's temporary copy. A missing copy throws
        /// ComponentException flagged as not actual, a copy owned by someone else throws
        /// ComponentLockedException, and the copy changes only if the validator accepts the update.
        /// </summary>
        public void SaveChanges(UpdateXamlComponentInfo component)
        {
            StorageObject storageObject = Storage.Get(component.Id);
            if (storageObject == null)
            {
                throw new ComponentException(GetResourceString("ComponentDoesNotExistOrWasNotCheckedOut", component.Id))
                      {
                          ComponentIsNotActual = true
                      };
            }
            if (storageObject.UserId != CurrentUser)
            {
                throw new ComponentLockedException
                      {
                          ComponentId = component.Id,
                          ComponentName = component.Name,
                          UserId = storageObject.UserId
                      };
            }

            if (Validator.CanSaveChanges(component))
            {
                // The adapter fills the existing XamlComponent instance, so fields the update does
                // not set keep their pending values.
                storageObject.Object =
                    Adapter.Adapt(component, storageObject.Object as XamlComponent);
                Storage.Modify(ref storageObject);
            }

            ClearXamlCache();
        }

        /// <summary>
        /// Discards a pending copy and releases the record's lock. Another user's copy can be
        /// discarded only with forceUndo; with no copy, only the lock is cleared.
        /// </summary>
        public void UndoChanges(Guid componentId, bool forceUndo)
        {
            StorageObject tempData = Storage.Get(componentId);
            if (tempData != null && tempData.UserId != CurrentUser && !forceUndo)
            {
                throw new ComponentLockedException
                      {
                          ComponentId = componentId,
                          UserId = tempData.UserId
                      };
            }

            if (tempData != null)
            {
                Storage.Remove(Storage.Get(componentId));
            }

            XamlComponentRecord component = Repository.Get(componentId);
            if (component == null)
            {
                // A component that was created but never checked in has no record, so the method
                // returns here without clearing the cache.
                return;
            }
            ResetLock(component);
            Repository.Modify(ref component);

            ClearXamlCache();
        }

        public WorkflowArgumentDescriptor[] GetComponentArguments(Guid componentId)
        {
            // GetContent is used, so the owner of a pending copy sees the arguments of the unsaved
            // XAML while other users see the committed ones.
            string xaml = GetContent(componentId);

            using (var activityScope = new DynamicActivityScope(xaml))
            {
                return activityScope.Manager.GetArguments();
            }
        }

        public Guid[] GetComponentDependencies(Guid componentId)
        {
            // Parses the same XAML GetContent would return and gives back the component ids it
            // references; GetComponentDependedAssemblies below does the same for assemblies.
            var parser = new XamlDependenciesParser(GetContent(componentId));
            return parser.Components;
        }

        public Guid[] GetComponentDependedAssemblies(Guid componentId)
        {
            var parser = new XamlDependenciesParser(GetContent(componentId));
            return parser.DependentAssemblies;
        }

        #region private methods

        private StorageObject CreateInternal(XamlComponent component)
        {
            return CreateInternal(component, Guid.Empty);
        }
        /// <summary>
        /// Builds and stores a new temporary copy owned by the current user. Example: a component
        /// with Guid.Empty id gets a generated id, while one with an id keeps it so the copy and
        /// record share it. With a source component set, its resources are copied under fresh keys
        /// and the XAML is rewritten to match.
        /// </summary>
        private StorageObject CreateInternal(XamlComponent component, Guid copyResourcesFromComponentId)
        {
            var obj = new StorageObject(component);
            if (component.Id == Guid.Empty)
            {
                obj.GenerateNewIdentity();
                component.Id = obj.Id;
            }
            else
            {
                obj.Id = component.Id;
            }

            if (!string.IsNullOrEmpty(component.Xaml))
            {
                //Add current service id to all activities in the xaml
                //so that it can be resolved
                using (var activityScope = new DynamicActivityScope(component.Xaml))
                {
                    activityScope.AddComponentId(component.Id);
                    component.Xaml = activityScope.Manager.Save();
                }
            }

            obj.TypeId = Repository.TypeId;
            obj.Object = component;
            obj.UserId = CurrentUser;

            // Resources are copied only when a source id is given and the XAML is not empty,
            // because the copied keys matter only through the replacements applied to that XAML.
            if (copyResourcesFromComponentId != Guid.Empty && !string.IsNullOrEmpty(component.Xaml))
            {
                var replacements = new Dictionary<string, string>();
                component.LocalizedStringsResource = new XamlComponentVersionLocalizedResourceSet(GlobalConfiguration.SupportedCultures);

                // copy string resources
                var versionLocalizedStrings = GetComponentVersionLocalizedStrings(Repository.GetLatestVersion(copyResourcesFromComponentId).Id);

                foreach (var resource in versionLocalizedStrings)
                {
                    // Keys are lower-cased so the map matches them without case; a second resource
                    // whose key differs only in case is skipped, leaving the first copy in place.
                    var key = resource.Entity.Key.ToLower();
                    if (!replacements.ContainsKey(key))
                    {
                        var newKey = Guid.NewGuid().ToString();
                        replacements.Add(key, newKey);
                        resource.Entity.Key = newKey;
                        component.LocalizedStringsResource.VersionLocalizedStrings.Add(resource.Entity, resource.ResourceLocalizations);
                    }
                }

                // copy visual steps
                var xamlVisualGroup = Repository.GetComponentVisualGroup(copyResourcesFromComponentId);
                if (xamlVisualGroup != null && xamlVisualGroup.VisualSteps.Count > 0)
                {
                    // Each visual step receives a new Guid id, and its old id in lower case is
                    // mapped to the new one so references in the XAML follow the step.
                    foreach (var step in xamlVisualGroup.VisualSteps.Select(s => s.Entity))
                    {
                        var newKey = Guid.NewGuid();
                        replacements.Add(step.Id.ToString().ToLower(), newKey.ToString());
                        step.Id = newKey;
                    }
                    component.VisualLocalizedResourceSet = xamlVisualGroup;
                }

                //Replace in xaml
                if (replacements.Count > 0)
                {
                    // All old keys and step ids are escaped and joined into one case-insensitive
                    // alternation; each match is lower-cased to find its replacement. Example:
                    // with greeting mapped to a new key, Greeting and GREETING in the XAML both
                    // become that key.
                    component.Xaml =
                        Regex.Replace(component.Xaml, String.Join("|", replacements.Keys.Select(Regex.Escape)),
                            m => replacements[m.Value.ToLower()],
                            RegexOptions.IgnoreCase | RegexOptions.Multiline);
                }
            }
            Storage.Add(ref obj);
            return obj;
        }

        /// <summary>
        /// Validates, creates the temporary copy from the record with its resources re-keyed, then
        /// locks the record with the current user and UTC time. Returns null when checkout is
        /// refused; callers that need a copy must handle that case.
        /// </summary>
        private StorageObject CheckOutInternal(Guid componentId, XamlComponentRecord component = null)
        {
            if (component == null) component = GetAndCheckComponent(componentId);
            if (component != null)
            {
                if (!Validator.CanCheckout(component))
                {
                    return null;
                }

                var storageObject =
                    CreateInternal(Adapter.Adapt<XamlComponentRecord, XamlComponent>(component), componentId);

                component.Lock = new ChangeInfo {Date = DateTime.UtcNow, UserId = CurrentUser};
                Repository.Modify(ref component);
                return storageObject;

            }
            throw new ComponentNotFoundException {ComponentId = componentId};
        }

        private XamlComponentRecord GetAndCheckComponent(Guid objectId)
        {
            XamlComponentRecord component = Repository.Get(objectId);
            if (component == null)
            {
                throw new ComponentNotFoundException {ComponentId = objectId};
            }
            return component;
        }

        /// <summary>
        /// Appends a version to the record when the validator allows, sets it as current, attaches
        /// dependencies and adjusts its XAML. A refused registration returns without change or
        /// error.
        /// </summary>
        private void RegisterVersionInternal(RegisterXamlComponentVersionInfo versionInfo, XamlComponentRecord component,
            Guid[] dependencies)
        {
            if (!Validator.CanRegisterVersion(component))
            {
                return;
            }
            if (versionInfo.ComponentId == Guid.Empty)
            {
                versionInfo.ComponentId = component.Id;
            }

            XamlComponentVersionRecord version = component.CreateVersion();
            // Example: if CreateVersion yields 2.3, a major registration gives 3.0 and a minor one
            // keeps 2.3.
            version.MajorVersion = versionInfo.IsMajorVersion ? version.MajorVersion + 1 : version.MajorVersion;
            version.MinorVersion = versionInfo.IsMajorVersion ? 0 : version.MinorVersion;
            Adapter.Adapt(versionInfo, version);

            // The record is saved once with the new version before CurrentVersionId points to it,
            // then again after the dependency and XAML adjustments.
            Repository.Modify(ref component);
            component.CurrentVersionId = version.Id;
            component.SetVersionDependencies(version, dependencies);
            AdjustXamlVersionBeforeRegistration(version, component);
            Repository.Modify(ref component);
            ClearXamlCache();
        }

        #endregion

        /// <summary>
        /// Skips null versions and those without a version or component id; the rest get URIs for
        /// their XAML and diagram taken from RepositorySettings.
        /// </summary>
        private static void NormalizeXamlComponentVersion(IEnumerable<XamlComponentVersionInfo> versions)
        {
            foreach (var version in versions.Where(v => v != null && v.Id != Guid.Empty && v.ComponentId != Guid.Empty))
            {
                version.XamlUri = RepositorySettings.GetRepositoryXamlUri(version.Id);
                version.DiagramUri = RepositorySettings.GetRepositoryImageUri(version.Diagram);
            }

        }

        private static void NormalizeXamlComponent(XamlComponentInfo version)
        {
            NormalizeXamlComponents(new[] {version});
        }

        /// <summary>
        /// Normalizes both the current and the released version of each component; a missing
        /// released version is null and skipped by the version filter.
        /// </summary>
        private static void NormalizeXamlComponents(IEnumerable<XamlComponentInfo> components)
        {
            foreach (var component in components)
            {
                NormalizeXamlComponentVersion(new[] {component.CurrentVersion, component.ReleasedVersion});

                component.IconUri = RepositorySettings.GetRepositoryImageUri(component.Icon);
            }
        }

        public ImageInfo[] GetWorkflowImages() => ResourcesService.GetImages(Path.Combine("Workflows", "Workflow"), "*.*");

        public WorkflowIntegrationContext[] GetIntegrationContexts() => Repository.GetIntegrationContexts();

        /// <summary>
        /// Returns the temporary copy only when it exists and belongs to the current user;
        /// otherwise throws the same exceptions SaveChanges uses.
        /// </summary>
        private StorageObject GetAndCheckTempData(Guid componentId)
        {
            StorageObject tempData = Storage.Get(componentId);
            if (tempData == null)
            {
                throw new ComponentException(GetResourceString("ComponentDoesNotExistOrWasNotCheckedOut", componentId))
                      {
                          ComponentIsNotActual = true
                      };
            }
            if (tempData.UserId != CurrentUser)
                throw new ComponentLockedException
                      {
                          ComponentId = componentId,
                          UserId = tempData.UserId
                      };

            return tempData;
        }

        /// <summary>
        /// Users without their own copy get the committed visual group from Repository. The pending
        /// set is returned with its supported cultures reset to the console list, or a new empty
        /// set built on that list when the copy has none.
        /// </summary>
        public WorkflowVisualStepLocalizedResourceSet GetVisualGroupLocalization(Guid componentId)
        {
            StorageObject tempData = Storage.Get(componentId);
            if (tempData == null || tempData.UserId != CurrentUser)
            {
                return Repository.GetComponentVisualGroup(componentId);
            }
            var localizedResources = ((XamlComponent)tempData.Object).VisualLocalizedResourceSet;

            if (localizedResources == null)
            {
                localizedResources = new WorkflowVisualStepLocalizedResourceSet(GlobalConfiguration.ConsoleSupportedCultures);
            }
            else
            {
                localizedResources.SupportedCultures = GlobalConfiguration.ConsoleSupportedCultures;
            }
            return localizedResources;
        }

        public void UpdateVisualGroupLocalization(Guid componentId,
            WorkflowVisualStepLocalizedResourceSet visualGroupLocalizedResourceSet)
        {
            // A missing copy is created for the current user so visual-group edits can start
            // before any checkout; the set is assigned again below for the case where the copy
            // already existed.
            StorageObject tempData = Storage.Get(componentId);
            if (tempData == null)
            {
                tempData = CreateInternal(new XamlComponent { Id = componentId, VisualLocalizedResourceSet = visualGroupLocalizedResourceSet});
            }

            ((XamlComponent)tempData.Object).VisualLocalizedResourceSet = visualGroupLocalizedResourceSet;

            Storage.Modify(ref tempData);

            ClearXamlCache();
        }

        public XamlComponentVersionLocalizedResource[] GetComponentLocalizedStrings(Guid componentId)
        {
            return Repository.GetLocalizedStrings(componentId);
        }

        public XamlComponentVersionLocalizedResource[] GetComponentVersionLocalizedStrings(Guid componentVersionId)
        {
            return Repository.GetVersionLocalizedStrings(componentVersionId);
        }

        /// <summary>
        /// Returns the pending set as stored, or a new empty set built on the mail cultures when no
        /// copy or no set exists; the owner of the copy is not checked.
        /// </summary>
        public XamlComponentVersionLocalizedResourceSet GetPendingChangesLocalizedStrings(Guid componentId)
        {
            var tempData = Storage.Get(componentId);
            var localizedResourceSet = new XamlComponentVersionLocalizedResourceSet(GlobalConfiguration.MailSupportedCultures);
            if (tempData != null && ((XamlComponent)tempData.Object).LocalizedStringsResource != null)
            {
                localizedResourceSet = ((XamlComponent)tempData.Object).LocalizedStringsResource;
            }
            return localizedResourceSet;
        }

        public void UpdatePendingChangesLocalizedStrings(Guid componentId,
            XamlComponentVersionLocalizedResourceSet localizedResources)
        {
            // Goes through GetAndCheckTempData, so this replacement needs an existing copy owned
            // by the current user and replaces the whole set.
            StorageObject tempData = GetAndCheckTempData(componentId);

            ((XamlComponent)tempData.Object).LocalizedStringsResource = localizedResources;
            Storage.Modify(ref tempData);
        }

        /// <summary>
        /// Returns a set holding one string resource for the key. The pending copy is searched when
        /// one exists, otherwise the latest committed version; if nothing matches, a placeholder
        /// with just the key and null localizations is returned.
        /// </summary>
        public XamlComponentVersionLocalizedResourceSet GetPendingChangesLocalizedString(Guid componentId, string key)
        {
            var tempData = Storage.Get(componentId);
            GlobalConfiguration.ReloadCultureConfiguration();
            var localizedResources = new XamlComponentVersionLocalizedResourceSet(GlobalConfiguration.MailSupportedCultures);

            if (tempData != null)
            {
                var temporaryLocalizedResource = ((XamlComponent)tempData.Object).LocalizedStringsResource;
                LocalizedResource<StringResource, StringResourceLocalization> resource = null;
                if (temporaryLocalizedResource != null)
                {
                    // The key match is an exact, case-sensitive comparison.
                    resource = temporaryLocalizedResource.VersionLocalizedStrings.FirstOrDefault(it => string.Equals(it.Entity.Key, key));
                }
                if (resource != null)
                {
                    //Align the localizations with the supported cultures
                    SyncTempStorageVersionLocalizedStrings(resource);
                    localizedResources.VersionLocalizedStrings.Add(resource);
                }
            }
            else
            {
                XamlComponentVersionInfo version = Repository.GetLatestVersion(componentId);
                if (version != null)
                {
                    var resource =
                        Repository.GetLocalizedStrings(componentId)
                            .SingleOrDefault(x => x.VersionId == version.Id && x.Entity.Key == key);
                    if (resource != null)
                    {
                        localizedResources.VersionLocalizedStrings.Add(resource.Entity,
                            resource.ResourceLocalizations);
                    }
                }
            }
            if (localizedResources.VersionLocalizedStrings.Count == 0)
            {
                localizedResources.VersionLocalizedStrings.Add(new StringResource {Key = key}, null);
            }
            return localizedResources;
        }

        /// <summary>
        /// Rebuilds the localizations so there is exactly one per supported culture, in
        /// configuration order. Example: supported {A, B} and stored {A, C} have equal counts but C
        /// is unsupported, so the result is {A as stored, B empty}; a matching set is left
        /// untouched.
        /// </summary>
        private void SyncTempStorageVersionLocalizedStrings(LocalizedResource<StringResource, StringResourceLocalization> localizedResource)
        {
            var lstSupportedCultures = GlobalConfiguration.SupportedCultures.ToList();
            if (lstSupportedCultures.Count != localizedResource.ResourceLocalizations.Count ||
                localizedResource.ResourceLocalizations.Any(i => !lstSupportedCultures.Contains(i.Culture)))
            {
                var updatedSingleLocalization = new ResourceLocalizationCollection<StringResourceLocalization>();
                foreach (var culture in lstSupportedCultures)
                {
                    // SingleOrDefault throws if the stored localizations hold two entries for the
                    // same culture.
                    var rl = localizedResource.ResourceLocalizations.SingleOrDefault(r => r.Culture == culture);
                    if (rl == null)
                        updatedSingleLocalization.Add(new ResourceLocalization<StringResourceLocalization>()
                        {
                            Culture = culture,
                            Localization = new StringResourceLocalization { Value = string.Empty }
                        });
                    else
                        updatedSingleLocalization.Add(rl);
                }
                localizedResource.ResourceLocalizations.Clear();

                localizedResource.ResourceLocalizations.SupportedCultures = GlobalConfiguration.SupportedCultures;
                localizedResource.ResourceLocalizations.AddRange(updatedSingleLocalization);
            }
        }

        /// <summary>
        /// Merges the localizations of one key into the pending set, creating the copy and the set
        /// when missing. Nothing is saved when the incoming set lacks the key.
        /// </summary>
        public void UpdatePendingChangesLocalizedString(Guid componentId, string key,
            XamlComponentVersionLocalizedResourceSet singleLocalizedResources)
        {
            var tempData = Storage.Get(componentId) ?? CreateInternal(new XamlComponent{Id = componentId});
            var localizedResourceSet = ((XamlComponent) tempData.Object).LocalizedStringsResource;
            if (localizedResourceSet == null)
            {
                localizedResourceSet = new XamlComponentVersionLocalizedResourceSet(GlobalConfiguration.MailSupportedCultures);
                ((XamlComponent) tempData.Object).LocalizedStringsResource = localizedResourceSet;
            }
            var singleResource =
                singleLocalizedResources.VersionLocalizedStrings.FirstOrDefault(it => it.Entity.Key == key);
            if (singleResource != null)
            {
                var resource = localizedResourceSet.VersionLocalizedStrings.FirstOrDefault(it => it.Entity.Key == key);
                if (resource == null)
                {
                    localizedResourceSet.VersionLocalizedStrings.Add(
                        new StringResource {Key = key},
                            singleResource.ResourceLocalizations);
                }
                else
                {
                    // An existing resource is first cut down to the mail cultures, then each
                    // incoming localization overwrites the entry of its culture or is appended.
                    // Cultures not sent keep their old values.
                    resource.ResourceLocalizations.SupportedCultures = GlobalConfiguration.MailSupportedCultures;
                    var lstSupportedCultures = GlobalConfiguration.MailSupportedCultures.ToList();
                    var uslCultures =
                        resource.ResourceLocalizations.Where(r => !lstSupportedCultures.Contains(r.Culture)).ToList();
                    foreach (var unSupportedCulture in uslCultures)
                    {
                        resource.ResourceLocalizations.Remove(unSupportedCulture);
                    }
                    localizedResourceSet.SupportedCultures = GlobalConfiguration.MailSupportedCultures;
                    foreach (var s in singleResource.ResourceLocalizations)
                    {
                        var lcid = s.Culture;
                        var l = resource.ResourceLocalizations.FirstOrDefault(it => it.Culture == lcid);
                        if (l != null)
                        {
                            l.Localization = s.Localization;
                        }
                        else
                        {
                            resource.ResourceLocalizations.Add(new ResourceLocalization<StringResourceLocalization>
                                                               {
                                                                   Culture = lcid,
                                                                   Localization = s.Localization
                                                               });
                        }
                    }

                }
                Storage.Modify(ref tempData);
                ClearXamlCache();
            }
        }

        #region Cultures

        public SupportedCultureInfo[] GetMailCultureInfos(int[] lcids)
        {
            // Mail and portal lists come from the global configuration provider's culture
            // configuration, while GetSupportedCultureInfos below uses the injected configuration.
            return GetCultureInfos(lcids, GlobalConfigurationProvider.Instance.GlobalConfiguration.CultureConfiguration.MailSupportedLanguages,
                GlobalConfigurationProvider.Instance.GlobalConfiguration.CultureConfiguration.DefaultMailLanguage);
        }

        public SupportedCultureInfo[] GetPortalCultureInfos(int[] lcids)
        {
            return GetCultureInfos(lcids, GlobalConfigurationProvider.Instance.GlobalConfiguration.CultureConfiguration.PortalSupportLanguages,
                GlobalConfigurationProvider.Instance.GlobalConfiguration.CultureConfiguration.DefaultPortalLanguage);
        }

        public SupportedCultureInfo[] GetSupportedCultureInfos(int[] lcids)
        {
            return GetCultureInfos(lcids, GlobalConfiguration.SupportedLanguages,
                GlobalConfiguration.DefaultLanguage);
        }
        #endregion

        /// <summary>
        /// Looks up the version by name and numbers and returns that version's XAML.
        /// </summary>
        public string GetXaml(string name, int majorVersion, int minorVersion)
        {
            var xamlVersion = Repository.GetVersion(name, majorVersion, minorVersion);
            return Repository.GetVersionContent(xamlVersion.Id);
        }

        public Guid StartWorkflow(string workflowName, WorkflowArgument[] arguments,
            ObjectReference[] relatedObjects)
        {
            // A new factory is built per call for the named workflow; the management methods below
            // likewise create a fresh WorkflowManagementFactory each time.
            var factory = new WorkflowFactory(workflowName);
            return factory.StartWorkflow(arguments, relatedObjects);
        }

        public void ResumeWorkflow(string workflowName, Guid instanceId, Guid processId,
            string bookmarkName, object inputValue)
        {
            var factory = new WorkflowFactory(workflowName);
            factory.ResumeWorkflow(instanceId, processId, bookmarkName, inputValue);
        }

        public void Cancel(Guid instanceId, Guid processId)
        {
            GetWorkflowManagementFactory().Cancel(instanceId, processId);
        }

        public void Suspend(Guid instanceId, Guid processId, string reason)
        {
            GetWorkflowManagementFactory().Suspend(instanceId, processId, reason);
        }

        public void Terminate(Guid instanceId, Guid processId, string reason)
        {
            GetWorkflowManagementFactory().Terminate(instanceId, processId, reason);
        }

        public void Unsuspend(Guid instanceId, Guid processId)
        {
            GetWorkflowManagementFactory().Unsuspend(instanceId, processId);
        }

        private static WorkflowManagementFactory GetWorkflowManagementFactory() => new WorkflowManagementFactory();

        #region Helper

        /// <summary>
        /// Keeps only the LCIDs found in languages, preserving the input order, and marks the one
        /// equal to the default language. A null array yields an empty result, and an unknown LCID
        /// is dropped without error.
        /// </summary>
        private static SupportedCultureInfo[] GetCultureInfos(int[] lcids, IEnumerable<LanguageInfo> languages,
            LanguageInfo defaultLanguage)
        {
            if (lcids == null)
            {
                return new SupportedCultureInfo[0];
            }
            var cultures =
                lcids.Select(lcid => new {lcid, language = languages.FirstOrDefault(item => item.Language.LCID == lcid)})
                    .Where(a => a.language != null).Select(a =>
                                                            {
                                                                var supportedCultureInfo = new SupportedCultureInfo
                                                                                           {
                                                                                               LCID = a.lcid,
                                                                                                Image = GetImage(a.language)
                                                                                           };
                                                                // The null-conditional chain leaves IsDefault false
                                                                // when no default language or no language is
                                                                // configured.
                                                                supportedCultureInfo.IsDefault = defaultLanguage?.Language?.LCID == a.lcid;
                                                                return supportedCultureInfo;
                                                                
                                                            });
            return cultures.ToArray();
        }

        /// <summary>
        /// Returns only the file name of the flag image path, so a full path shrinks to its last
        /// part; an empty path, or a path FileInfo rejects by throwing, gives null.
        /// </summary>
        private static string GetImage(LanguageInfo languageInfo)
        {
            if (string.IsNullOrEmpty(languageInfo?.LanguageFlagImagePath))
            {
                return null;
            }
            try
            {
                return new FileInfo(languageInfo.LanguageFlagImagePath).Name;
            }
            catch
            {
                return null;
            }
        }

        private static string GetResourceString(string key, params object[] args)
        {
            // Resource strings are looked up against this class's type, and any args are passed on
            // with the key.
            return LocalizationHelper.GetResourceString(typeof(XamlComponentService), key, args);
        }

        #endregion
    }
}
