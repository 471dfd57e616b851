/*
 * Reads and writes XAML workflow components, their versions and their localized resources through
 * the SPS data provider. It builds column lists and query expression strings, runs them with
 * DbProvider, and projects the returned DataRows into info objects. GetVersionColumns is the base
 * column set: GetCurrentVersionColumns and GetReleasedVersionColumns re-root it under the
 * component's CurrentVersion or ReleasedVersion path, and GetComponentInfoColumns combines both
 * with category and integration-context columns for GetComponent and GetComponents. Adding a
 * component hands its first version to the version manager and points CurrentVersionId at it.
 * Deleting a component first removes its version resources and their localization rows.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using talnerex.SPS.DataLayer.DataReader;
using talnerex.SPS.Licensing.LicenseValidators;
using Valnonex.Common;
using Valnonex.Common.DomainModel;
using Valnonex.Persistence.Contracts;
using Valnonex.ServiceRepository.Contracts.Components;
using IDbProvider = Valnonex.ServiceRepository.Contracts.Components.IDbProvider;
using Valnonex.ServiceRepository.Contracts.DataContracts;
using Valnonex.ServiceRepository.Contracts.Settings;

namespace Valnonex.ServiceRepository.BizLogic.Persistence
{
    /// <summary>
    /// Repository for <see cref="XamlComponentRecord"/>.
    /// </summary>
    public class XamlComponentRepository : ComponentRepository<XamlComponentRecord>, Components.Repositories.IXamlComponentRepository
    {

        /// <summary>
        /// Class names that are passed to DbProvider.GetData or embedded in T(...) and Related...
        /// path expressions in the queries below.
        /// </summary>
        public static readonly string PLSLXamlComponentClassVersion = "PLSLXamlComponentClassVersion";
        public static readonly string PLSLXamlComponentClassVersionResource = "PLSLXamlComponentClassVersionResource";
        public static readonly string PLWEWorkflowPickupContext = "PLWEWorkflowPickupContext";
        /// <summary>
        /// Class id used by the version-level calls that take an id rather than a name:
        /// GetClassValue, Update, the fragment adapter in DeleteVersion, and ClassReader.GetValue.
        /// </summary>
        public static Guid PLSLXamlComponentClassVersionId = new Guid("376F5856-3E91-E111-489E-6CF049029115");
        public static readonly string PLSLXamlComponentClassBase = "PLSLXamlComponentClassBase";
        public static readonly string PLSLXamlComponentType = "PLSLXamlComponentType";
        /// <summary>
        /// Supplies the culture lists: SupportedCultures for localized strings and
        /// ConsoleSupportedCultures for visual steps.
        /// </summary>
        private readonly IGlobalConfiguration _globalConfiguration;
        /// <summary>
        /// PLSLXamlComponentType SpsType id.
        /// </summary>
        public Guid PLSLXamlComponentTypeId
        {
            // Resolves the type id by name on every access; nothing is cached here.
            get { return DbProvider.TypeGetIdFromName(PLSLXamlComponentType); }

        }

        /// <summary>
        /// The base repository gets the type id resolved from PLSLXamlComponentType; the version
        /// manager is built from the same user and database providers.
        /// </summary>
        public XamlComponentRepository(IUserProvider userProvider, IDbProvider dbProvider, IGlobalConfiguration globalConfiguration)
            : base(userProvider, dbProvider, dbProvider.TypeGetIdFromName(PLSLXamlComponentType))
        {
            _globalConfiguration = globalConfiguration;
            VersionManager = new XamlComponentVersionManager(userProvider, dbProvider);
        }

        /// <summary>
        /// Set once in the constructor and used only by OnAdd.
        /// </summary>
        private XamlComponentVersionManager VersionManager
        {
            get;
            set;
        }

        /// <summary>
        /// See <see cref="Repository{TDataObject}.OnAdd(TDataObject)"/>.
        /// </summary>
        protected override void OnAdd(XamlComponentRecord item)
        {
            // Base handling runs first. Then the version at index 0 goes to the version manager
            // and the item is updated. CurrentVersionId is assigned only after Update, from that
            // version record's id.
            base.OnAdd(item);

            var versionRecord = item.GetVersion(0);
            VersionManager.OnCreateVersion(versionRecord, true);
            item.Update();
            item.CurrentVersionId = versionRecord.Id;
        }
        /// <summary>
        /// See <see cref="ComponentRepository{TRecord}.GetComponentBaseColumns"/>.
        /// </summary>
        protected override List<ColumnInfo> GetComponentBaseColumns()
        {
            // Extends the base component columns with the current-version columns, added without
            // an alias prefix, and the integration-context columns.
            var infos = base.GetComponentBaseColumns();
            infos.AddRange(GetCurrentVersionColumns());
            infos.AddRange(GetIntegrationContextColumns());
            return infos;
        }


        /// <summary>
        /// Returns the owner id of the component fragment passed in.
        /// </summary>
        /// <param name="componentFragmentId">The id of the component fragment</param>
        /// <returns>The id of the component</returns>
        public Guid GetComponentId(Guid componentFragmentId)
        {
            // Reads the owner object id of a version fragment. The unboxing cast throws if the
            // provider returns null or a non-Guid value.
            return (Guid)DbProvider.GetClassValue(PLSLXamlComponentClassVersionId, componentFragmentId, "[Expression-ObjectID]");
        }

        /// <summary>
        /// See <see cref="Components.Repositories.IComponentRepository{TComponent}.GetIntegrationContextColumns"/>.
        /// </summary>
        public IEnumerable<ColumnInfo> GetIntegrationContextColumns()
        {
            // Each base column is re-rooted under the component's IntegrationContext. For example,
            // "Value" becomes "T(PLSLXamlComponentClassBase).IntegrationContext.Value", and its
            // alias is "IntegrationContext" followed by the base column's alias.
            return GetIntegrationContextBaseColumns().Select(x => new ColumnInfo(string.Format("T({0}).IntegrationContext.{1}", PLSLXamlComponentClassBase, x.Name), "IntegrationContext" + x.Alias));
        }

        /// <summary>
        /// Gets the integration contexts a workflow can be assigned to, from their pickup table.
        /// </summary>
        public WorkflowIntegrationContext[] GetIntegrationContexts()
        {
            // Passes a null where clause, so every row of the pickup context class is read; the
            // rows are adapted one by one into the result array.
            var data = DbProvider.GetData(PLWEWorkflowPickupContext, GetColumnList(GetIntegrationContextBaseColumns()), (string)null);
            return data.Rows.Cast<DataRow>().Select(row => Adapter.Adapt<DataRow, WorkflowIntegrationContext>(row)).ToArray();
        }

        /// <summary>
        /// See <see cref="IComponentRepository<XamlComponentRecord>.GetIntegrationContextBaseColumns"/>.
        /// </summary>
        public List<ColumnInfo> GetIntegrationContextBaseColumns()
        {
            // Shared by GetIntegrationContexts, which reads these columns directly, and
            // GetIntegrationContextColumns, which prefixes them with the component path.
            return new List<ColumnInfo> { new ColumnInfo("Value"), new ColumnInfo("DisplayString"), new ColumnInfo("ExecuteOnClient") };
        }

        /// <summary>
        /// See <see cref="Components.Repositories.IComponentRepository{TComponent}.GetVersionColumns"/>.
        /// </summary>
        public List<ColumnInfo> GetVersionColumns()
        {
            // Returns a new list on each call, so callers can append to it or re-root it without
            // affecting each other. The two UserDisplayExpression columns return display text next
            // to the raw CreatedBy and PublishedBy ids, and the object id column is aliased to
            // ComponentId.
            return new List<ColumnInfo>
                       {
                           new ColumnInfo("Id"),
                           new ColumnInfo("Diagram"),
                           new ColumnInfo("CreatedDate"),
                           new ColumnInfo("Comment"),
                           new ColumnInfo("[Expression-ObjectID]", "ComponentId"),
                           new ColumnInfo("CreatedBy", "CreatedUserId"),
                           new ColumnInfo(string.Format("CreatedBy[{0}]", UserDisplayExpression), "CreatedUser"),
                           new ColumnInfo("MinorVersion"),
                           new ColumnInfo("MajorVersion"),
                           new ColumnInfo("State"),
                           new ColumnInfo("PublishedDate"),
                           new ColumnInfo(string.Format("PublishedBy[{0}]", UserDisplayExpression), "PublishedUser"),
                           new ColumnInfo("PublishedBy", "PublishedUserId"),
                       };
        }

        /// <summary>
        /// See <see cref="Components.Repositories.IComponentRepository{TComponent}.DeleteVersion"/>.
        /// </summary>
        public void DeleteVersion(Guid componentId, Guid versionId)
        {
            // Deletes the version fragment through an adapter bound to the version class id and
            // the given version id; componentId takes no part in the delete.
            var versionRecord = new ObjectRecord(null);
            versionRecord.SetAdapter(new SpsFragmentRecordAdapter(PLSLXamlComponentClassVersionId, versionId), false);
            versionRecord.Delete();
        }

        /// <summary>
        /// See <see cref="Components.Repositories.IXamlComponentRepository.GetByVersion"/>.
        /// </summary>
        public XamlComponentVersionInfo GetByVersion(Guid componentId, Guid targetVersionId)
        {
            // Narrows the component's where expression to one version id; the result is null when
            // no row matches.
            return GetVersionInternal(GetRequestWhereExpression(componentId) + String.Format("And Id = '{0}'", targetVersionId));
        }

        /// <summary>
        /// Queries the version class with the full version column list and adapts only the first
        /// row. Any further matching rows are ignored, and null is returned when there are none.
        /// </summary>
        private XamlComponentVersionInfo GetVersionInternal(string where)
        {
            var info = new List<ColumnInfo>();

            info.AddRange(GetVersionColumns());
            var data = DbProvider.GetData(PLSLXamlComponentClassVersion, GetColumnList(info), where);
            if (data.Rows.Count > 0) return Adapter.Adapt<DataRow, XamlComponentVersionInfo>(data.Rows[0]);
            return null;
        }

        /// <summary>
        /// See <see cref="Components.Repositories.IComponentRepository{TComponent}.GetVersion(string,int,int)"/>.
        /// </summary>
        public XamlComponentVersionInfo GetVersion(string name, int majorVersion, int minorVersion)
        {
            // Apostrophes in the name are doubled to keep the quoted literal intact, so O'Neil
            // becomes 'O''Neil'. A null name formats as an empty string. For example, ("Flow", 2,
            // 1) filters on Name = 'Flow' And MajorVersion = 2 And MinorVersion = 1 under the base
            // component class.
            return GetVersionInternal(String.Format("T({0}).Name = '{1}' And MajorVersion = {2} And MinorVersion = {3}", PLSLComponentClassBase, name?.Replace("'", "''"), majorVersion, minorVersion));
        }

        /// <summary>
        /// See <see cref="Components.Repositories.IComponentRepository{TComponent}.GetVersions"/>.
        /// </summary>
        public XamlComponentVersionInfo[] GetVersions(Guid componentId)
        {
            // Returns all versions of the component, projected with ProjectedAs; the result is an
            // empty array when there are none.
            var data = DbProvider.GetData(PLSLXamlComponentClassVersion, GetColumnList(this.GetVersionColumns()), GetRequestWhereExpression(componentId));
            return data.Rows.Cast<DataRow>().Select(dataRow => dataRow.ProjectedAs<XamlComponentVersionInfo>()).ToArray();
        }
        /// <summary>
        /// See <see cref="Components.Repositories.IComponentRepository{TComponent}.UpdateVersionState"/>.
        /// </summary>
        public void UpdateVersionState(Guid componentId, Guid versionId, ComponentVersionState state)
        {
            // Writes the enum's integer value as a literal expression; a state whose value is 2
            // yields "2 as State".
            DbProvider.Update(PLSLXamlComponentClassVersionId, "State", ((int)state) + " as State", GetRequestWhereExpression(componentId) + String.Format("And Id = '{0}'", versionId));
        }

        /// <summary>
        /// See <see cref="IXamlComponentRepository.GetContent"/>.
        /// </summary>
        public string GetContent(Guid componentId)
        {
            // Follows the related component base to its current version's Xaml. ParseString falls
            // back to an empty string when no usable value comes back.
            return ConvertHelper.ParseString(DbProvider.GetValue(PLSLXamlComponentTypeId, componentId, string.Format("Related{0}.CurrentVersion.Xaml", PLSLXamlComponentClassBase)), string.Empty);
        }

        /// <summary>
        /// See <see cref="IXamlComponentRepository.GetVersionContent"/>.
        /// </summary>
        public string GetVersionContent(Guid componentVersionId)
        {
            // Reads Xaml straight from the version class by version id; the cast yields null for a
            // null value.
            return (string)ClassReader.GetValue(PLSLXamlComponentClassVersionId, componentVersionId, "Xaml");
        }

        /// <summary>
        /// See <see cref="Components.Repositories.IComponentRepository{TComponent}.GetLatestVersion"/>.
        /// </summary>
        public XamlComponentVersionInfo GetLatestVersion(Guid componentId)
        {
            return GetVersion(componentId, true);
        }

        /// <summary>
        /// See <see cref="Components.Repositories.IComponentRepository{TComponent}.GetReleasedVersion"/>.
        /// </summary>
        public XamlComponentVersionInfo GetReleasedVersion(Guid componentId)
        {
            return GetVersion(componentId, false);
        }
        /// <summary>
        /// Returns the released or the current version of the supplied component.
        /// </summary>
        /// <param name="componentId">Id of the component to get the version from.</param>
        /// <param name="isCurrentVersion">True: return the current version of the component, false: return the released version.</param>
        /// <returns>Current or released version of the supplied component.</returns>
        public XamlComponentVersionInfo GetVersion(Guid componentId, bool isCurrentVersion)
        {
            // Chooses the current or released column set, then queries the component base class
            // for this component, so version fields arrive through the CurrentVersion or
            // ReleasedVersion path. The result is null when the component row is absent.
            var info = new List<ColumnInfo>();
            info.AddRange(isCurrentVersion ? GetCurrentVersionColumns() : GetReleasedVersionColumns());
            var data = DbProvider.GetData(PLSLComponentClassBase, GetColumnList(info), GetRequestWhereExpression(componentId));
            return data.Rows.Count > 0 ? data.Rows[0].ProjectedAs<XamlComponentVersionInfo>() : null;
        }

        private IEnumerable<ColumnInfo> GetCurrentVersionColumns(string aliasPrefix = null)
        {
            // A null aliasPrefix concatenates as empty, so aliases stay unchanged. With the prefix
            // "CurrentVersion", the State column reads
            // "T(PLSLXamlComponentClassBase).CurrentVersion.State" under the alias
            // "CurrentVersionState".
            return GetVersionColumns().Select(x => new ColumnInfo(string.Format("T({0}).CurrentVersion.{1}", PLSLXamlComponentClassBase, x.Name), aliasPrefix + x.Alias));
        }

        private IEnumerable<ColumnInfo> GetReleasedVersionColumns(string aliasPrefix = null)
        {
            // Same mapping as GetCurrentVersionColumns, but rooted at ReleasedVersion.
            return GetVersionColumns().Select(x => new ColumnInfo(string.Format("T({0}).ReleasedVersion.{1}", PLSLXamlComponentClassBase, x.Name), aliasPrefix + x.Alias));
        }

        private IEnumerable<ColumnInfo> GetComponentInfoColumns()
        {
            // Current and released columns get distinct alias prefixes so that both version sets
            // fit in one row, alongside category fields, integration context and the workflow
            // configuration from the common workflow class.
            var info = base.GetComponentBaseColumns();
            info.AddRange(from x in GetComponentCategoryColumns() select new ColumnInfo(string.Format("Category.{0}", x.Name), x.Alias));
            info.AddRange(GetCurrentVersionColumns("CurrentVersion"));
            info.AddRange(GetReleasedVersionColumns("ReleasedVersion"));
            info.AddRange(GetIntegrationContextColumns());
            info.Add(new ColumnInfo("T(PLSLWorkflowComponentClassCommon).WorkflowConfiguration", "WorkflowConfiguration"));
            return info;
        }

        /// <summary>
        /// Gets the component base info including component, current version and released version. See <seealso cref="XamlComponentInfo"/>.
        /// </summary>
        public XamlComponentInfo GetComponent(Guid componentId)
        {
            var columns = GetComponentInfoColumns(); ;

            // Returns null when no component matches. Otherwise the nested versions' ComponentId
            // values are overwritten with the component's own id.
            var result = this.Get<XamlComponentInfo>(componentId, columns);
            if (result == null) return null;

            if (result.CurrentVersion != null) result.CurrentVersion.ComponentId = result.Id;
            if (result.ReleasedVersion != null) result.ReleasedVersion.ComponentId = result.Id;
            return result;
        }

        /// <summary>
        /// Gets the component base info including component, current version and released version. See <seealso cref="XamlComponentInfo"/>.
        /// </summary>
        /// <param name="searchCreteria"></param>
        /// <returns></returns>
        public XamlComponentInfo[] GetComponents(ComponentSearchCreteria searchCreteria)
        {
            var columns = GetComponentInfoColumns();

            // The results are materialized once, so the ComponentId assignments in the loop land
            // on the same objects that are returned.
            var results = this.Get<XamlComponentInfo>(columns, GetRequestWhereExpression(searchCreteria)).ToArray();
            foreach (var result in results)
            {
                if (result.CurrentVersion != null) result.CurrentVersion.ComponentId = result.Id;
                if (result.ReleasedVersion != null) result.ReleasedVersion.ComponentId = result.Id;
            }
            return results.ToArray();
        }


        /// <summary>
        /// Get dependencies by name and version of specified component.
        /// </summary>
        /// <param name="componentId">Component Id.</param>
        /// <param name="versionId">Version by Id.</param>
        /// <returns>Dependencies array.</returns>
        public Guid[] GetDependencies(Guid componentId, Guid versionId)
        {
            // Walks from the component through the related version, filtered to versionId, to the
            // object ids of the components it depends on. A null result becomes an empty array,
            // and Cast<Guid> throws on any non-Guid value.
            var result = DbProvider.GetValues(TypeId, componentId, new ColumnInfo(String.Format("Related{0}.DependsOnComponents.=[Expression-ObjectId]", PLSLXamlComponentClassVersion), "dependents"), String.Format("Related{0}.Id = '{1}'", PLSLXamlComponentClassVersion, versionId));
            return result != null ? result.Cast<Guid>().ToArray() : new Guid[] { };
        }
        /// <summary>
        /// Gets the visual group steps of the component visual group in all supported languages.
        /// </summary>
        /// <param name="componentId">Id of the component</param>
        /// <returns>Component visual group with all supported localizations.</returns>
        public WorkflowVisualStepLocalizedResourceSet GetComponentVisualGroup(Guid componentId)
        {
            // Passing Guid.Empty as the version id makes GetLocalizedVisualSteps filter by
            // component and its current version.
            return GetLocalizedVisualSteps(componentId, Guid.Empty);
        }

        /// <summary>
        /// Gets the visual group steps of the component visual group in all supported languages for the component version.
        /// </summary>
        /// <param name="componentComponentId">The id of the component</param>
        /// <returns>Component visual group with all supported localizations.</returns>
        public WorkflowVisualStepLocalizedResourceSet GetComponentVersionVisualGroup(Guid componentComponentId)
        {
            // A non-empty version id makes GetLocalizedVisualSteps filter by that version alone.
            return GetLocalizedVisualSteps(Guid.Empty, componentComponentId);
        }
        /// <summary>
        /// Returns the localized strings of the component in all supported languages.
        /// </summary>
        /// <param name="componentId">Id of the component</param>
        /// <returns>Component localized string with all supported localizations.</returns>
        public XamlComponentVersionLocalizedResource[] GetLocalizedStrings(Guid componentId)
        {
            // Guid.Empty as the version id makes the private overload filter by component instead.
            return GetLocalizedStrings(componentId, Guid.Empty);
        }

        /// <summary>
        /// Returns the localized strings of the component version in all supported languages.
        /// </summary>
        /// <param name="componentVersionId">Id of the component version</param>
        /// <returns>Component version localized string with all supported localizations.</returns>
        public XamlComponentVersionLocalizedResource[] GetVersionLocalizedStrings(Guid componentVersionId)
        {
            // A non-empty version id takes precedence in the private overload, so only that
            // version's resources are read.
            return GetLocalizedStrings(Guid.Empty, componentVersionId);
        }


        /// <summary>
        /// See <see cref="IComponentRepository{TComponent}.GetComponentToCurrentVersionMap"/>.
        /// </summary>
        public IDictionary<Guid, Guid> GetComponentToCurrentVersionMap(Guid[] componentObjectIds)
        {
            // Null or empty input returns an empty map without querying.
            IDictionary<Guid, Guid> result = new Dictionary<Guid, Guid>();
            if (componentObjectIds == null || componentObjectIds.Length == 0) return result;

            //filter components used as worker pickup by dependency and use them the map with received guids
            var whereClause = "DependedXamlVersions.T(PLSLXamlComponentClassBase).ID IS NOT NULL  AND\r\n\t\t\t                                " +
			                                "DependedXamlVersions.T(PLSLXamlComponentClassBase).ReleasedVersion.ID IS NULL AND\r\n\t\t\t\t\t\t\t\t\t\t  " +
											  AsqlHelper.BuildInCondition("DependedXamlVersions.[Expression-ObjectId]", componentObjectIds);

            // The first pass reads dependency relations. It keeps only targets that are XAML
            // components, have no released version, and are in the input list, and it returns each
            // target's id and current version.
            var assignedVersions = DbProvider.GetData("SchemaRelation-PLSLXamlComponentClassVersion2PLSLComponentClassBase", "DependsOnComponents, DependedXamlVersions.[Expression-ObjectId] as ComponentId,  DependedXamlVersions.T(PLSLXamlComponentClassBase).CurrentVersion as CurrentVersion", whereClause);

            // Only the first table of the returned DataSet is read.
            var dependentComponents = assignedVersions.DataSet.Tables[0];
            foreach (DataRow versionRow in dependentComponents.Rows)
            {
                var componentId = ConvertHelper.ParseGuid(versionRow["ComponentId"], Guid.Empty);
                var currentVersion = ConvertHelper.ParseGuid(versionRow["CurrentVersion"], Guid.Empty);

                // The first pair for each component wins, and empty current versions are skipped.
                // For example, with input [A, B], if the relation query yields A→V1, then A is
                // fixed to V1 and the second pass can only add B.
                if (!result.ContainsKey(componentId) && currentVersion != Guid.Empty && componentObjectIds.ToList().Contains(componentId))
                {
                    result.Add(componentId, currentVersion);
                }
            }
            //filter produced components and add them to result if it is not added alredy from dependencies
            var availableVersions = DbProvider.GetData(PLSLXamlComponentClassBase, "[Expression-ObjectId], CurrentVersion", AsqlHelper.BuildInCondition("[Expression-ObjectId]", componentObjectIds));

            // The second pass fills in any requested XAML components that the first pass did not
            // map, using their own CurrentVersion.
            foreach (DataRow versionRow in availableVersions.Rows)
            {
                var componentId = ConvertHelper.ParseGuid(versionRow["Expression-ObjectId"], Guid.Empty);
                var currentVersion = ConvertHelper.ParseGuid(versionRow["CurrentVersion"], Guid.Empty);
                if (!result.ContainsKey(componentId) && currentVersion != Guid.Empty)
                {
                    result.Add(componentId, currentVersion);
                }
            }
            return result;
        }


        /// <summary>
        /// See <see cref="IComponentRepository{TComponent}.GetComponentsUseWorkerInfo"/>.
        /// </summary>
        public IDictionary<Guid, bool> GetComponentsUseWorkerInfo(Guid[] componentObjectIds)
        {
            // Null or empty input returns an empty map.
            IDictionary<Guid, bool> result = new Dictionary<Guid, bool>();
            if (componentObjectIds == null || componentObjectIds.Length == 0) return result;

            // Maps each id to true without querying; duplicate ids in the input make ToDictionary
            // throw an ArgumentException.
            return componentObjectIds.ToDictionary(k => k, k => true);

        }

        /// <summary>
        /// See <see cref="IComponentRepository<T>.IsComponentTitleInUse"/>.
        /// </summary>
        public bool IsComponentTitleInUse(string title)
        {
            // Apostrophes in the title are doubled for the quoted literal. Any exact match among
            // base components counts as in use.
            var componentResult = DbProvider.GetData(PLSLComponentClassBase, "Title", "Title = '" + title?.Replace("'", "''") + "'");
            return componentResult.Rows.Count > 0;
        }

        protected override void OnDeleting(XamlComponentRecord item)
        {
            // The localization rows ("-CI" class) are deleted before the resources they belong to,
            // because the subquery finds them through resources owned by this component. Deleting
            // the resources first would leave those rows unmatched.
            base.OnDeleting(item);

            DbProvider.Delete(
                XamlComponentVersionResourceRecord.PLSLXamlComponentClassVersionResource + "-CI",
                string.Format(
                    "EXISTS(Subquery(PLSLXamlComponentClassVersionResource as R, R.ID, R.ID=base.Owner AND R.[Expression-ObjectID] = '{0}'))",
                    item.Id));

            DbProvider.Delete(XamlComponentVersionResourceRecord.PLSLXamlComponentClassVersionResource,
                               string.Format("[Expression-ObjectID] = '{0}'", item.Id));
        }

        private XamlComponentVersionLocalizedResource[] GetLocalizedStrings(Guid componentId, Guid componentVersionId)
        {
            var localizedStrings = new List<XamlComponentVersionLocalizedResource>();
            // A non-empty version id filters by Version. Otherwise the component's where
            // expression is used, even when componentId is Guid.Empty as well.
            var whereClause = componentVersionId != Guid.Empty ? string.Format("Version = '{0}'", componentVersionId) : GetRequestWhereExpression(componentId);

            var dataSetResult = DbProvider.GetDataAndLocalization(
                PLSLXamlComponentClassVersionResource,
                "Id, Version, Key, Value",
                whereClause);

            // The localizer reads the localization data returned with the main table, keyed by
            // each resource fragment's Id.
            var dataSetLocalizer = new SpsDataSetLocalizer(dataSetResult);
            foreach (var fragment in dataSetResult.Tables[PLSLXamlComponentClassVersionResource].Rows.Cast<DataRow>())
                {
                    // Each row becomes one resource sized to the supported cultures, carrying the
                    // projected key/value entity, its version id and its per-culture
                    // localizations.
                    var localizedString = new XamlComponentVersionLocalizedResource(_globalConfiguration.SupportedCultures)
                                              {
                                                  Entity = fragment.ProjectedAs<StringResource>(),
                                                  VersionId = ConvertHelper.ParseGuid(fragment["Version"])
                                              };
                    localizedString.ResourceLocalizations.AddRange(
                        dataSetLocalizer
                            .GetFragmentLocalizations<StringResourceLocalization>(
                                PLSLXamlComponentClassVersionResource, ConvertHelper.ParseGuid(fragment["Id"])));
                    localizedStrings.Add(localizedString);
                }
            return localizedStrings.ToArray();
        }

        private WorkflowVisualStepLocalizedResourceSet GetLocalizedVisualSteps(Guid componentId, Guid componentVersionId)
        {
            // Uses the console culture list rather than the general one used for localized
            // strings.
            var componentVisualGroup = new WorkflowVisualStepLocalizedResourceSet(_globalConfiguration.ConsoleSupportedCultures);

            // The component branch restricts steps to those whose Version equals the component's
            // CurrentVersion.
            var whereClause = componentVersionId != Guid.Empty
                ? string.Format("Version = '{0}'", componentVersionId)
                : string.Format("[Expression-ObjectID] = '{0}' AND T({1}).CurrentVersion = Version", componentId,
                                PLSLXamlComponentClassBase);

            var dataSetResult = DbProvider.GetDataAndLocalization(
                XamlComponentVersionStepRecord.PLSLXamlComponentClassStep,
                "Id, Version, Name, Image, Position", whereClause);

            var dataSetLocalizer = new SpsDataSetLocalizer(dataSetResult);
            // Each step row is projected and paired with its localizations, which are looked up by
            // the step's fragment Id.
            foreach (var fragment in dataSetResult.Tables[XamlComponentVersionStepRecord.PLSLXamlComponentClassStep].Rows.Cast<DataRow>())
                {
                    var step = fragment.ProjectedAs<WorkflowVisualStepInfo>();

                    var stepLocalizations =
                        dataSetLocalizer
                            .GetFragmentLocalizations<WorkflowVisualStepLocalization>(
                                XamlComponentVersionStepRecord.PLSLXamlComponentClassStep,
                                ConvertHelper.ParseGuid(fragment["Id"]));

                    componentVisualGroup.VisualSteps.Add(step, stepLocalizations);
                }
            return componentVisualGroup;
        }
    }
}
