/*
 * Serves content widgets (dialogs, previews, lists, wizards and others) from a widget cache
 * guarded by a static reader-writer lock, and loads the records those widgets display. The cache
 * is filled in bulk the first time it is read while empty, and single misses are fetched from the
 * repository and added one at a time. Most read paths run through GetWidgetsFromCacheOrRepository,
 * which drops disabled, audience-denied and unlicensed items and returns shallow copies localized
 * for the current thread culture. Data methods resolve a widget, build a DataDescriptor from its
 * template and query a repository, while the permission checks combine security-manager
 * permissions with each dialog's purpose. The clear methods take the write lock and evict widget
 * entries together with the dependent template, filter, localization and workspace caches.
 */
#nullable enable

using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using Valnonex.Common;
using Valnonex.Common.Collections;
using Valnonex.Common.Implementation;
using Valnonex.Common.Security;
using Valnonex.Contracts.Common.Context.User;
using Valnonex.Contracts.Common.Security;
using Valnonex.Contracts.Platform;
using Valnonex.DataLayer.Persistence;
using Valnonex.Hosting.Contracts;
using Valnonex.Persistence.Contracts;
using Valnonex.Pandora.BizLogic.ContentWidget.Cache;
using Valnonex.Pandora.BizLogic.ContentWidget.CommonSvc;
using Valnonex.Pandora.BizLogic.ContentWidget.Customization;
using Valnonex.Pandora.BizLogic.Licensing;
using Valnonex.Pandora.BizLogic.Security;
using Valnonex.Pandora.Contracts;
using Valnonex.Pandora.Contracts.ContentWidget;
using Valnonex.Pandora.Contracts.Context.User;
using Valnonex.Pandora.Contracts.CustomFilterExpression;
using Valnonex.Pandora.Contracts.DataQuery;
using Valnonex.Pandora.Contracts.Dialog;
using Valnonex.Pandora.Contracts.Internationalization;
using Valnonex.Pandora.Persistence.Contracts;
using Valnonex.Pandora.Contracts.Workspace;
using Valnonex.Pandora.Contracts.ContentWidget.Template;
using talnerex.SPS.Utility.GlobalConfiguration;
using DataObjectInfo = Valnonex.Persistence.Contracts.DataObjectInfo;
using TableInfo = Valnonex.Persistence.Contracts.TableInfo;
using MinimalEntity = Valnonex.Persistence.Contracts.MinimalEntity;

namespace Valnonex.Pandora.BizLogic.ContentWidget
{
    /// <summary>
    /// Implements both widget service contracts over one cache, so clearing through either
    /// interface affects what both return.
    /// </summary>
    public class ContentWidgetCommonService : IContentWidgetCommonService, IContentWidgetService
    {
        #region Fields

        private readonly IAudienceManager _audienceManager;
        private readonly IPandoraUserProfile _userProfile;
        private readonly ISecurityManager _securityManager;
        /// <summary>
        /// Two ISchemaService instances are injected: this one validates filter conditions and
        /// reads entity table structure, while _schemaService resolves types and display names.
        /// </summary>
        private readonly ISchemaService _entitySchemaService;
        private readonly IDataDefinitionSourceRepository _dataDefinitionSourceRepository;
        private readonly IDataLocalizationRepository _dataLocalizationRepository;
        private readonly ISchemaService _schemaService;
        private readonly IDependencyResolver _resolver;
        private readonly INavigationService _navigationService;
        private readonly Pandora.Contracts.CustomFilterExpression.ICustomFilterExpressionService _customFilterExpressionService;
        private readonly IContentWidgetSourceFilterService _sourceFilterService;
        private readonly IWorkspaceFilterService _workspaceFilterService;
        private readonly IWorkspaceService _workspaceService;

        /// <summary>
        /// Application id compared against the navigation items available to the user; when it is
        /// reachable, widgets whose entity is one of the widget-type configuration entities pass
        /// the application filter in GetFilteredWidgets.
        /// </summary>
        private readonly Guid _administrationAppGuid = new Guid("f7e35986-46e1-e511-dd9b-74d02b9d869c");
        /// <summary>
        /// Records why CheckWidgetForApplication rejected a dialog's purpose; it stays
        /// PurposeAllowed unless GetPermissionPurpose sees a create or edit dialog excluded only by
        /// the requested dialogType, and PurposeAllowed selects the generic permission error.
        /// </summary>
        private enum ModificationMode
        {
            PurposeAllowed = 1,
            PurposeCreate = 2,
            PurposeEdit = 3,
        }

        private readonly IGenericRecordRepositoryProvider _repositoryProvider;
        private readonly IContentWidgetTemplateService _templateService;
        private readonly IContentWidgetRepository _widgetRepository;
        /// <summary>
        /// Holds a single entry, under the key "WidgetTitleLocalizationKey", that maps widget ids
        /// to their Title localizations; LocalizeWidgetTitles fills it on first use and
        /// ClearWidgetsCache empties it.
        /// </summary>
        private readonly ICollectionCache<string, Dictionary<Guid, LocalizationDataAttribute[]>> _localizationCache;
        /// <summary>
        /// Maps widget Id to its cached item; it is filled by ReliveWidgetsCache and
        /// GetWidgetFromCacheOrRepository and emptied by the Clear methods, with most accesses
        /// wrapped in Locker.
        /// </summary>
        private readonly IDictionary<Guid, WidgetCacheItem> _widgetsCache;
        private const string FinishTitleAttrName = "FinishTitle";
        /// <summary>
        /// Static, so one lock serializes every instance. Recursion support is required because
        /// ClearCacheByWidgetIds runs under the write lock and calls
        /// GetWidgetFromCacheOrRepository, which enters the upgradeable read and write locks again
        /// on the same thread.
        /// </summary>
        private static readonly ReaderWriterLockSlim Locker = new ReaderWriterLockSlim(LockRecursionPolicy.SupportsRecursion);
        #endregion

        public ContentWidgetCommonService(
            IGenericRecordRepositoryProvider repositoryProvider,
            IContentWidgetRepository widgetRepository,
            IContentWidgetTemplateService templateService,
            IAudienceManager audienceManager,
            IPandoraUserProfile userProfile,
            ISecurityManager securityManager,
            ISchemaService entitySchemaService,
            IDataDefinitionSourceRepository dataDefinitionSourceRepository,
            IDataLocalizationRepository dataLocalizationRepository,
            ISchemaService schemaService,
            ILicenseCheck licenseCheck,
            IDependencyResolver resolver,
            INavigationService navigationService,
            ICacheProvider cacheProvider,
            Pandora.Contracts.CustomFilterExpression.ICustomFilterExpressionService customFilterExpressionService,
            IContentWidgetSourceFilterService sourceFilterService,
            IWorkspaceFilterService workspaceFilterService,
            IWorkspaceService workspaceService)
        {
            _audienceManager = audienceManager;
            _userProfile = userProfile;
            _securityManager = securityManager;
            _entitySchemaService = entitySchemaService;
            _dataDefinitionSourceRepository = dataDefinitionSourceRepository;
            _dataLocalizationRepository = dataLocalizationRepository;
            _schemaService = schemaService;
            _resolver = resolver;
            _navigationService = navigationService;
            _customFilterExpressionService = customFilterExpressionService;
            _sourceFilterService = sourceFilterService;
            _workspaceFilterService = workspaceFilterService;
            _workspaceService = workspaceService;

            _repositoryProvider = repositoryProvider;
            _templateService = templateService;
            _widgetRepository = widgetRepository;
            // The named cache is obtained from the provider, so its lifetime and sharing are
            // decided by the cache provider rather than by this instance.
            _localizationCache = cacheProvider.Create<string, Dictionary<Guid, LocalizationDataAttribute[]>>("WidgetTitleLocalization");
            LicenseCheck = licenseCheck;
            _widgetsCache = cacheProvider.CreateDictionary<Guid, WidgetCacheItem>("ContentWidgetCommonService_WidgetsCache");
        }

        #region Properties
        /// <summary>
        /// Passed to FilterLicensedItems as the last filter on every result of
        /// GetWidgetsFromCacheOrRepository.
        /// </summary>
        private ILicenseCheck LicenseCheck { get; }

        /// <summary>
        /// Read from global configuration on every access; when it is null, no widget receives the
        /// profile-dialog exemption in the permission checks.
        /// </summary>
        private static Guid? ProfileDialogId => GlobalConfigurationProvider.Instance.GlobalConfiguration.ProfileDialogId;

        #endregion

        #region Properties
        /// <summary>
        /// Optional callback that ClearWidgetsCacheByEntity invokes once per matched widget id;
        /// when it is null, the invocation is skipped.
        /// </summary>
        public Action<Guid?>? ClearWidgetEtags { get; set; }
        #endregion

        #region Methods
        /// <summary>
        /// Check-then-add under the upgradeable read lock; only one thread can hold that mode at a
        /// time, so no other writer can insert the same id between ContainsKey and the write. An id
        /// already present is left as is and the new item is dropped.
        /// </summary>
        private void AddWidgetToCache(WidgetCacheItem widget)
        {
            Locker.EnterUpgradeableReadLock();
            try
            {
                if (_widgetsCache.ContainsKey(widget.Id))
                {
                    return;
                }

                Locker.EnterWriteLock();
                try
                {
                    AddWidgetToCacheUnsafe(widget);
                }
                finally
                {
                    Locker.ExitWriteLock();
                }
            }
            finally
            {
                Locker.ExitUpgradeableReadLock();
            }
        }

        /// <summary>
        /// The caller must already hold the write lock; Add on an existing key raises per the
        /// IDictionary contract, so callers check for presence first or run on an empty cache.
        /// </summary>
        private void AddWidgetToCacheUnsafe(WidgetCacheItem widget)
        {
            _widgetsCache.Add(widget.Id, widget);
        }

        /// <summary>
        /// Passes enabledOnly false, so disabled widgets are returned, but audience and license
        /// filtering still apply; an audience denial on this id path throws instead of returning
        /// null.
        /// </summary>
        public ContentWidgetBase? GetWidget(Guid widgetId)
        {
            return GetWidgetsFromCacheOrRepository(false, null, widgetId, false).FirstOrDefault()
                ?.ToContentWidgetBase();
        }

        /// <summary>
        /// Like GetWidget, but it replaces the widget's template with the full template from the
        /// template service and rejects dialogs or object-detail widgets whose entity type no
        /// longer exists in the schema.
        /// </summary>
        public ContentWidgetBase? GetWidgetTemplate(Guid widgetId)
        {
            var widgetData = GetWidgetsFromCacheOrRepository(false, null, widgetId, false).FirstOrDefault()?.ToContentWidgetBase();

            if (widgetData is null)
            {
                return null;
            }

            var dialog = widgetData as ContentWidgetDialog;
            var objectDetails = widgetData as ContentWidgetObjectDetails;
            // Object details take precedence over dialog when choosing the entity, and the two
            // casts are exclusive unless one type derives from the other.
            var entity = objectDetails?.Entity ?? dialog?.Entity;
            // widget("service_" + name) dialog don't have to be presented in metadata schema as a type
            if (dialog is not null || objectDetails is not null)
            {
                if (entity is not null && !entity.StartsWith("service_") && !_schemaService.TypeExists(entity))
                {
                    throw new PandoraException("TypeDoesNotExist", "Configuration Item '{0}' does not exist", entity);
                }
            }

            // The cached template only carries an Id here; the template service supplies the
            // complete template, and the null-forgiving operator assumes it finds one.
            widgetData.Template =
                (ContentWidgetTemplateBase)_templateService.GetContentWidgetTemplate(widgetData.Template.Id)!;

            //Those templates have been added earlier, so to provide a correct widget with a correct template we have to update it here
            TemplateFunctions.FixTemplate((ContentWidgetTemplateInfo)widgetData.Template);

            return widgetData;
        }

        /// <summary>
        /// Builds on GetWidgetTemplate and replaces the template with one whose data model is
        /// localized, whose views keep only the single best-matching title and header string, and
        /// whose layouts are then localized.
        /// </summary>
        public ContentWidgetBase? GetMobileWidget(Guid widgetId)
        {
            var result = GetWidgetTemplate(widgetId);
            // A missing widget (null) is returned as it is.
            if (result?.Template is not ContentWidgetTemplateInfo template)
            {
                return result;
            }
            // Only the listed members are carried over; any other member of the original template
            // is absent from the returned template.
            result.Template = new ContentWidgetTemplateInfo
            {
                Id = template.Id,
                AffectedWidgets = template.AffectedWidgets,
                TemplateId = template.TemplateId,
                DataModelExtensions = ((IContentWidgetTemplateLocalization)_templateService).LocalizeDataModel(template.DataModelExtensions),
                NonVisualControls = new LayoutItem(template.NonVisualControls, true),
                Views = template.Views.Select(view =>
                {
                    // Each view is rebuilt through the ContentWidgetViewInfo constructor before
                    // its string arrays are reassigned, so the reassignment happens on the new
                    // view object.
                    ContentWidgetViewInfo localizedView = new ContentWidgetViewInfo(view);
                    localizedView.TitleStrings = Resolve(localizedView.TitleStrings);
                    localizedView.HeaderStrings = Resolve(localizedView.HeaderStrings);
                    return localizedView;
                }).ToArray()
            };
            ((IContentWidgetTemplateLocalization)_templateService).LocalizeLayout(
                new LayoutItem[] { ((ContentWidgetTemplateInfo)result.Template).NonVisualControls });
            ((IContentWidgetTemplateLocalization)_templateService).LocalizeLayout(
                ((ContentWidgetTemplateInfo)result.Template).Views.Select(view => view.Template).ToArray());

            return result;
        }

        /// <summary>
        /// Keeps strings for the current culture LCID, its parent LCID, or -1, then takes the
        /// highest LCID. Example: with culture de-DE (1031, parent 7) and entries 1031, 7 and -1,
        /// the result is [1031]; with only 7 and -1 it is [7]. The result is an empty array when
        /// nothing matches, and ties keep input order because OrderByDescending is stable.
        /// </summary>
        internal static LocalizationStringValue[] Resolve(IEnumerable<LocalizationStringValue> items)
        {
            return items
                .Where(s => s.Lcid == Thread.CurrentThread.CurrentCulture.LCID ||
                            s.Lcid == Thread.CurrentThread.CurrentCulture.Parent.LCID ||
                            s.Lcid == -1)
                .OrderByDescending(o => o.Lcid)
                .Take(1)
                .ToArray();
        }

        /// <summary>
        /// Resolves with enabledOnly true, so a disabled or unknown widget reaches the overload
        /// below as null and raises NoWidgetsAvailable.
        /// </summary>
        public ContentWidgetBase? GetWidgetTransform(Guid widgetId)
        {
            var widgetCachedItem = GetWidgetFromCacheOrRepositoryById(widgetId);

            return GetWidgetTransform(widgetCachedItem);
        }

        /// <summary>
        /// Converts the cache item, lets the template service transform it, fills a default data
        /// model, and for list widgets resolves the display titles of the red, yellow and green
        /// quick filters.
        /// </summary>
        public ContentWidgetBase? GetWidgetTransform(WidgetCacheItem widgetCachedItem)
        {
            if (widgetCachedItem == null)
            {
                throw new PandoraException("NoWidgetsAvailable", "No widgets available");
            }

            var widget = widgetCachedItem.ToContentWidgetBase();
            _templateService.Transform(widget);

            ValidateDataModel(widget);

            if (widget is not ContentWidgetList widgetList)
            {
                return widget;
            }

            // Collects the up to three configured filter ids, skipping unset ones, so a single
            // repository call covers them; an id used by two colours is passed twice.
            var qfIds = new[] {widgetList.RedFilter, widgetList.YellowFilter, widgetList.GreenFilter}
                .Where(w => w.HasValue).Select(s => s!.Value).ToArray();

            if (qfIds.Length == 0)
            {
                return widget;
            }

            var qfTitles = _widgetRepository.GetQuickFilterTitles(qfIds);

            // A title is null when its filter is unset or when the repository returned no title
            // for that id.
            widgetList.RedTitle = widgetList.RedFilter.HasValue && qfTitles.TryGetValue(widgetList.RedFilter.Value, out var redFilterTitle) ? redFilterTitle : null;
            widgetList.YellowTitle = widgetList.YellowFilter.HasValue && qfTitles.TryGetValue(widgetList.YellowFilter.Value, out var yellowFilterTitle) ? yellowFilterTitle : null;
            widgetList.GreenTitle = widgetList.GreenFilter.HasValue && qfTitles.TryGetValue(widgetList.GreenFilter.Value, out var greenFilterTitle) ? greenFilterTitle : null;

            return widget;
        }

        /// <summary>
        /// Dialogs and wizards with a null or empty data model receive an empty model with three
        /// empty arrays (Properties, ExtraProperties, Sources); other widget types and non-empty
        /// models are left untouched.
        /// </summary>
        private static void ValidateDataModel(ContentWidgetBase widget)
        {
            if (string.IsNullOrEmpty(widget.Template.DataModelExtensions) &&
                (widget.WidgetType == ContentWidgetType.Dialog || widget.WidgetType == ContentWidgetType.Wizard))
            {
                widget.Template.DataModelExtensions = @"{""Properties"":[],""ExtraProperties"":[],""Sources"":[]}";
            }
        }

        /// <summary>
        /// Loads one object for a widget. It returns null for an unknown widget and for a create
        /// dialog without an alias, picks the entity from the alias, builds the required data
        /// descriptor, enforces the visibility condition, and loads inside a UI transaction; a null
        /// load raises ObjectIsDeleted.
        /// </summary>
        public MinimalEntity GetData(Guid widgetId, Guid objectId, string? alias, bool archived, bool loadLocalization, Dictionary<string, object>? context)
        {
            var widgetData = GetWidgetFromCacheOrRepositoryById(widgetId);
            if (widgetData == null)
            {
                return null!;
            }

            //Create dialogs without an 'alias' have no object to load, thus the response should be null
            if (string.IsNullOrWhiteSpace(alias) &&
                widgetData.WidgetType == ContentWidgetType.Dialog &&
                (ContentWidgetDialogPurpose)widgetData.Purpose == ContentWidgetDialogPurpose.Create)
            {
                return null!;
            }

            // Example: alias "Main.Person" splits into two parts and selects "Person"; "Person"
            // alone, a three-part alias, or a null alias falls back to the widget's EntityName.
            var parts = alias?.Split('.');
            //if there are 2 entities and they are the same in alias and widgetData
            var entityName = parts?.Length == 2 ? parts[1] : widgetData.EntityName;

            var repo = _repositoryProvider.GetRepository<DbRecord>(entityName);
            // The archived flag is applied only to BaseGenericRepository instances; other
            // repository types ignore it.
            if (repo is BaseGenericRepository<DbRecord> baseRepo)
            {
                baseRepo.OperateArchivedData = archived;
            }

            var templateId = widgetData.Template.Id;
            // An empty template id cannot be used to look up data info, so the request is rejected
            // before any query runs.
            if (templateId == Guid.Empty)
            {
                throw new PandoraException("TemplateIdIsNotSpecified", "Template Id is not specified");
            }

            //  create data info.
            var requiredDataInfo = _templateService.GetDataInfo(templateId, (alias ?? entityName)!, alias != null ? entityName : null)
                                   ?? new DataDescriptor
                                   {
                                       Name = entityName, Children = new[] {new DataDescriptor(_schemaService.GetTypeByName(entityName).MainClassName)}
                                   };

            requiredDataInfo.LoadLocalization = loadLocalization;
            // Stores the widget id on the descriptor as the "Widget" parameter for the repository
            // load.
            requiredDataInfo.SetParameter("Widget", widgetId);

            // Ownership display needs the OU, Location and CostCenter attributes, so they are
            // added to the request.
            if (widgetData.ShowOwnership)
            {
                AddOwnershipRequiredAttributes(requiredDataInfo);
            }

            // The widget's visibility condition is combined with the workspace filter for this
            // entity before it is checked.
            var visibilityCondition = _workspaceFilterService.AddWorkspaceFilterForCi(widgetData.VisibilityCondition, entityName);

            var uiTransactionMgr = _resolver.Get<IDbProvider>();
            return uiTransactionMgr.RunInUiTransaction(() =>
                                                        {
                                                            // The check is skipped when an alias is given, when
                                                            // the user is an admin, or when the condition is
                                                            // empty. Otherwise the object must satisfy the
                                                            // condition in the entity's main class; for example,
                                                            // a non-admin opening a top-level object hidden by
                                                            // the condition gets NoDialogDataAccess.
                                                            bool flg = !(string.IsNullOrEmpty(alias) && !_userProfile.IsAdmin && !string.IsNullOrEmpty(visibilityCondition)) ||
                                                                        (!string.IsNullOrEmpty(visibilityCondition) &&
                                                                         repo.DataExists(_schemaService.GetType(entityName).MainClass.InternalName, objectId,
                                                                                         visibilityCondition, true));
                                                            if (!flg)
                                                            {
                                                                throw new PandoraException(
                                                                    true,
                                                                    "NoDialogDataAccess",
                                                                    "You do not have sufficient permissions");
                                                            }

                                                            var behaviorActionContext = new DialogActionContext(widgetId)
                                                            {
                                                                Context = context,
                                                                WidgetType = widgetData.WidgetType,

                                                                EntityName = entityName
                                                            };

                                                            MinimalEntity? obj;
                                                            // Widgets that are visible by condition load inside
                                                            // an IBizLogicSecurityContext scope, which is
                                                            // disposed right after the Get call.
                                                            if (widgetData.VisibleByCondition)
                                                            {
                                                                using (_resolver.Get<IBizLogicSecurityContext>())
                                                                {
                                                                    obj = repo.Get(objectId, requiredDataInfo, behaviorActionContext);
                                                                }
                                                            }
                                                            else
                                                            {
                                                                obj = repo.Get(
                                                                    objectId,
                                                                    requiredDataInfo,
                                                                    behaviorActionContext);
                                                            }
                                                            return obj;
                                                        })
                          ?? throw new PandoraException(true, "ObjectIsDeleted", "The object you try to open is deleted");
        }
        /// <summary>
        /// Ensures that the descriptor has an "SPSCommonClassBase" child requesting OU, Location
        /// and CostCenter. When the child is missing, it is created with all three; when present,
        /// only the missing names are appended, so repeated calls add no duplicates.
        /// </summary>
        public void AddOwnershipRequiredAttributes(DataDescriptor requiredDataInfo)
        {
            var ruleDependencies = requiredDataInfo.Children == null
                ? null
                : Array.Find(requiredDataInfo.Children, t => t.Name == "SPSCommonClassBase");
            if (ruleDependencies == null)
            {
                ruleDependencies = new DataDescriptor
                {
                    Name = "SPSCommonClassBase",
                    Children = new[] {new DataDescriptor("OU"), new DataDescriptor("Location"), new DataDescriptor("CostCenter")}
                };
                requiredDataInfo.AddChild(ruleDependencies);
            }
            else
            {
                if (ruleDependencies.Children == null || !Array.Exists(ruleDependencies.Children, c => c.Name == "OU"))
                {
                    ruleDependencies.AddChild(new DataDescriptor("OU"));
                }
                if (ruleDependencies.Children == null || !Array.Exists(ruleDependencies.Children, c => c.Name == "Location"))
                {
                    ruleDependencies.AddChild(new DataDescriptor("Location"));
                }
                if (ruleDependencies.Children == null || !Array.Exists(ruleDependencies.Children, c => c.Name == "CostCenter"))
                {
                    ruleDependencies.AddChild(new DataDescriptor("CostCenter"));
                }
            }
        }

        /// <summary>
        /// Takes the source filter from the filter service, which creates and caches it if needed;
        /// the widget is passed with the null-forgiving operator, so the filter service receives
        /// null for an unknown widget.
        /// </summary>
        public MinimalEntity GetDataSourceData(Guid widgetId, Guid sourceId, string? alias, QueryFilterParameter[]? filterParameters, string? orderBy, out int totalCount, int? page, int? pageSize)
        {
            var widgetData = GetWidgetFromCacheOrRepositoryById(widgetId);
            var filter = _sourceFilterService.GetOrAddFilter(widgetData!, sourceId);

            return GetDataSourceData(widgetData!, filter, alias, orderBy, out totalCount, page, pageSize, filterParameters);
        }

        /// <summary>
        /// Same as the overload above, but the caller supplies the filter text and no filter
        /// parameters are passed.
        /// </summary>
        public MinimalEntity GetDataSourceData(Guid widgetId, string? filter, string? alias, string? orderBy, out int totalCount, int? page, int? pageSize)
        {
            var widgetData = GetWidgetFromCacheOrRepositoryById(widgetId);

            return GetDataSourceData(widgetData, filter, alias, orderBy, out totalCount, page, pageSize);
        }

        /// <summary>
        /// Expects the alias in the form "template.definition". Example: "Src.Tickets" queries data
        /// definition "Tickets" using the template's data info for "Src", while "Tickets" alone
        /// raises EntityNotSpecified. The filter is validated against the schema before
        /// LoadMinimalEntity runs.
        /// </summary>
        private MinimalEntity GetDataSourceData(WidgetCacheItem? widgetData, string? filter, string? alias, string? orderBy, out int totalCount, int? page, int? pageSize, QueryFilterParameter[]? filterParameters = null)
        {
            var parts = alias?.Split('.');
            var dataDefinitionName = parts?.Length == 2 ? parts[1] : string.Empty;

            if (string.IsNullOrWhiteSpace(dataDefinitionName))
            {
                throw new PandoraException("EntityNotSpecified", "Entity is not specified");
            }

            // A null widget yields Guid.Empty and therefore TemplateIdIsNotSpecified.
            var templateId = widgetData?.Template.Id ?? Guid.Empty;
            if (templateId == Guid.Empty)
            {
                throw new PandoraException("TemplateIdIsNotSpecified", "Template Id is not specified");
            }

            //  create data info.
            var requiredDataInfo = _templateService.GetDataInfo(templateId, parts?[0], null);

            // A blank filter is replaced by a condition on ID equal to Guid.Empty.
            if (string.IsNullOrWhiteSpace(filter))
            {
                filter = $"ID = '{Guid.Empty}'";
            }

            // When the template describes no data for this alias, any caller filter is overridden
            // by the same ID condition, and a placeholder descriptor with a "$dummy" child stands
            // in for the requested attributes.
            if (requiredDataInfo == null)
            {
                filter = $"ID = '{Guid.Empty}'";
                requiredDataInfo = new DataDescriptor(parts?[0]) {Children = new[] {new DataDescriptor("$dummy")}};
            }

            // Filters that fail schema validation are refused before LoadMinimalEntity runs.
            var validationResult = _entitySchemaService.ValidateCondition(dataDefinitionName, filter);
            if (!validationResult.IsValid)
            {
                throw new PandoraException("DDFilterNotValid", "Data Definition filter is not valid");
            }
            return _dataDefinitionSourceRepository.LoadMinimalEntity(dataDefinitionName, filter, requiredDataInfo, orderBy, out totalCount, page, pageSize, filterParameters);
        }


        /// <summary>
        /// Takes the enabled, audience-passing, licensed widgets whose EntityName equals entityName
        /// exactly, then applies the application and permission filtering.
        /// </summary>
        public ContentWidgetInfo[] GetWidgets(string entityName, string applicationCode)
        {
            var widgetsCache = GetWidgetsFromCacheOrRepositoryByEntity(entityName);

            return GetFilteredWidgets(widgetsCache, applicationCode);
        }

        /// <summary>
        /// Same filtering as above over every cached widget.
        /// </summary>
        public ContentWidgetInfo[] GetWidgets(string applicationCode)
        {
            var widgetsCache = GetWidgetsFromCacheOrRepositoryAll();

            return GetFilteredWidgets(widgetsCache, applicationCode);
        }

        /// <summary>
        /// Returns every enabled, audience-passing, licensed widget with no application or
        /// permission filtering.
        /// </summary>
        public ContentWidgetInfo[] GetWidgets()
        {
            var widgetsCache = GetWidgetsFromCacheOrRepositoryAll();

            return widgetsCache.Select(w => w.ToContentWidgetInfo())
                .ToArray();
        }

        /// <summary>
        /// Filters the same set by type; the null check guards items produced by license filtering.
        /// </summary>
        public ContentWidgetBase[] GetWidgetsByType(ContentWidgetType widgetType)
        {
            return GetWidgetsFromCacheOrRepositoryAll()
                .Where(w => w != null && w.WidgetType == widgetType)
                .Select(w => w.ToContentWidgetBase())
                .ToArray();
        }

        /// <summary>
        /// Keeps only Dialog and Preview widgets that match the application. For non-admins, it
        /// also drops widgets the user's entity permissions do not cover and stamps CanDelete on
        /// those that remain.
        /// </summary>
        public ContentWidgetInfo[] GetFilteredWidgets(IEnumerable<WidgetCacheItem> cachedWidgets,
            string applicationCode)
        {
            var wgtListInfot = cachedWidgets.Select(w => w.ToContentWidgetInfo())
                .ToList();

            // True when any available navigation item belongs to the administration application
            // id.
            var adminAppAllowed = _navigationService.GetApplicationIdsFromAvailableNavigationItems(p => p == _administrationAppGuid)
                .Any();

            // A widget passes the application test when the admin application is reachable and its
            // entity is one of the five widget-type entities, when applicationCode is empty or
            // "all", when the widget lists no applications, or when its list contains the code.
            // Example: "HR, IT" becomes "HR,IT", which splits into HR and IT and so matches "IT".
            var result = wgtListInfot
                .Where(item => (item.WidgetType == ContentWidgetType.Dialog || item.WidgetType == ContentWidgetType.Preview) &&
                    (((adminAppAllowed) &&
                      (item.Entity is "PDRContentWidgetTypeWizard" or "PDRContentWidgetTypeObjectDetails" or "PDRContentWidgetTypeDialog" or
                          "PDRContentWidgetTypeLandingPage" or "PDRContentWidgetTypeList")) ||
                            string.IsNullOrEmpty(applicationCode) || applicationCode == "all" ||
                        string.IsNullOrEmpty(item.Applications) ||
                        item.Applications.Replace(" ", "").Split(',').Contains(applicationCode))
                )
                .ToArray();

            if (!_userProfile.IsAdmin)
            {
                // Grouping by entity means GetPermissions is called once per entity instead of
                // once per widget.
                result = result.GroupBy(wgt => wgt.Entity).SelectMany(pair =>
                    {
                        var permissions = _securityManager.GetPermissions(pair.Key);
                        return pair.Where(w =>
                        {
                            // Widgets that are visible by condition bypass the permission check;
                            // their access is enforced when data loads.
                            if (w.VisibleByCondition)
                            {
                                return true;
                            }

                            // Previews need read permission. Create dialogs need create
                            // permission, wizard dialogs need create or edit, and edit dialogs
                            // need edit; wizard and edit dialogs also pass when the widget is the
                            // configured profile dialog. Any other purpose or type is dropped.
                            return w.WidgetType switch
                            {
                                ContentWidgetType.Preview => permissions.CanRead,
                                ContentWidgetType.Dialog =>
                                    ((ContentWidgetDialogPurpose)w.Purpose) switch
                                    {
                                        ContentWidgetDialogPurpose.Create => permissions.CanCreate,
                                        ContentWidgetDialogPurpose.WizardCreate => permissions.CanCreate ||
                                            permissions.CanEdit || (ProfileDialogId.HasValue && w.Id == ProfileDialogId),
                                        ContentWidgetDialogPurpose.Wizard => permissions.CanCreate ||
                                            permissions.CanEdit || (ProfileDialogId.HasValue && w.Id == ProfileDialogId),
                                        ContentWidgetDialogPurpose.Edit => permissions.CanEdit ||
                                            (ProfileDialogId.HasValue && w.Id == ProfileDialogId),
                                        _ => false
                                    },
                                _ => false
                            };
                        }).Select(wgt =>
                        {
                            // CanDelete is set only on this non-admin path; admins keep the value
                            // produced by ToContentWidgetInfo.
                            wgt.CanDelete = permissions.CanDelete;
                            return wgt;
                        });
                    })
                    .ToArray();
            }

            return result;
        }

        #region Cache

        /// <summary>
        /// Asks the repository which widgets use the given views and clears only those that are
        /// cached; the returned ids are the ones actually cleared.
        /// </summary>
        public Guid[] ClearWidgetsCacheByViews(Guid[] viewIds)
        {
            return ClearWidgetsCache(_widgetRepository.GetWidgetsByViewIds(viewIds));
        }

        /// <summary>
        /// Under the write lock, evicts each cached widget's template (TemplateId, or Id when
        /// TemplateId is empty), then empties the widget, title-localization, source-filter and
        /// workspace caches. The next read refills everything through ReliveWidgetsCache.
        /// </summary>
        public void ClearWidgetsCache()
        {
            _ = ClearCache(() =>
            {
                foreach (var templateId in _widgetsCache.Values
                    .Select(i => i.Template)
                    .Select(t => t.TemplateId.Equals(Guid.Empty) ? t.Id : t.TemplateId))
                {
                    _templateService.RemoveTemplateFromCache(templateId);
                }

                _widgetsCache.Clear();
                _localizationCache.Clear();
                _sourceFilterService.ClearFiltersCache();
                _workspaceService.ClearCache();

                return null!;
            });
        }

        /// <summary>
        /// A null array returns an empty result without taking the lock; ids that are not cached
        /// are skipped and left out of the result.
        /// </summary>
        public Guid[] ClearWidgetsCache(Guid[] widgetIds)
        {
            return widgetIds == null
                ? Array.Empty<Guid>()
                : ClearCache(() => ClearCacheByWidgetIds(widgetIds));
        }

        public void ClearWidgetsCache(ContentWidgetType widgetType)
        {
            _ = ClearCache(() => ClearCacheByWidgetType(widgetType));
        }

        /// <summary>
        /// Matches widgets whose Entities collection contains entityName, clears them, and then
        /// raises the ETag callback for every matched id.
        /// </summary>
        public void ClearWidgetsCacheByEntity(string entityName)
        {
            var widgetIds = _widgetsCache.Where(item => item.Value.Entities is not null && item.Value.Entities.ToList().Any(e => e.Name == entityName)).Select(item => item.Key).ToArray();
            ClearWidgetsCache(widgetIds);
            widgetIds.ToList().ForEach(id => ClearWidgetEtags?.Invoke(id));
        }

        /// <summary>
        /// Runs the callback while holding the write lock, entered through the upgradeable lock,
        /// and returns its result; every cache mutation in the clear paths goes through here.
        /// </summary>
        private static Guid[] ClearCache(Func<Guid[]> cacheClearFunction)
        {
            Locker.EnterUpgradeableReadLock();
            try
            {
                Locker.EnterWriteLock();
                try
                {
                    return cacheClearFunction();
                }
                finally
                {
                    Locker.ExitWriteLock();
                }
            }
            finally
            {
                Locker.ExitUpgradeableReadLock();
            }
        }

        /// <summary>
        /// For each cached id, it evicts the template, the entry, that widget's source filters and
        /// the workspace cache, then immediately reloads the widget with enabledOnly true. If
        /// removing the entry empties the cache, the reload's ReliveWidgetsCache refills the whole
        /// cache from the repository.
        /// </summary>
        private Guid[] ClearCacheByWidgetIds(IEnumerable<Guid> widgetIds)
        {
            var removedTemp = new List<Guid>();
            foreach (var id in widgetIds)
            {
                if (!_widgetsCache.TryGetValue(id, out var widget))
                {
                    continue;
                }

                var templateId = widget.Template.Id;
                _templateService.RemoveTemplateFromCache(templateId);
                removedTemp.Add(id);
                _widgetsCache.Remove(id);
                _sourceFilterService.ClearFiltersCache(id);
                _workspaceService.ClearCache();
                // This reload happens under the write lock already held by ClearCache, which works
                // only because Locker supports recursion.
                GetWidgetFromCacheOrRepository(id, true);
            }

            return removedTemp.ToArray();
        }

        /// <summary>
        /// Evicts the templates of all cached widgets of the given type and refreshes the workspace
        /// cache; the entries themselves are removed after the loop because the Where is still
        /// enumerating _widgetsCache inside it.
        /// </summary>
        private Guid[] ClearCacheByWidgetType(ContentWidgetType widgetType)
        {
            var removedTemp = new List<Guid>();
            foreach (var cacheItem in _widgetsCache.Where(c => c.Value.WidgetType == widgetType))
            {
                var widgetId = cacheItem.Key;
                var templateId = cacheItem.Value.Template.Id;
                _templateService.RemoveTemplateFromCache(templateId);
                removedTemp.Add(widgetId);
                _workspaceService.ClearCache();
                GetWidgetFromCacheOrRepository(widgetId, true);
            }

            removedTemp.ForEach(id => _widgetsCache.Remove(id));
            return removedTemp.ToArray();
        }
        #endregion

        #region Copy
        /// <summary>
        /// Copies a widget in the repository under an invariant-culture scope, optionally copies
        /// its audiences to the new object, and then clears the entire widget cache so the copy
        /// becomes visible.
        /// </summary>
        public ObjectInfo Copy(Guid widgetId, string name, string typeName, bool isCopyAudience, bool isDisableOriginal, int priority)
        {
            using (_resolver.Get<IInvariantCultureContext>())
            {
                // In development mode the copy gets no owner; otherwise the current user owns it.
                var objectOwnerId = _userProfile.IsDevelopmentMode ? null : (Guid?)_userProfile.UserId;
                ObjectInfo? objInfo = null;
                try
                {
                    objInfo = _widgetRepository.Copy(widgetId, name, typeName, isCopyAudience, isDisableOriginal, priority, objectOwnerId);
                }
                catch (PandoraException ex)
                {
                    // Unique-name failures are reported with their own message; other repository
                    // errors are rethrown.
                    if (ex.Message?.IndexOf("unique") > 0)
                    {
                        throw new PandoraException("NotUniqueName", "The name of the Layout Template copy has to be unique");
                    }
                    throw;
                }

                // Audiences are copied only when the repository returned an object and copying was
                // requested.
                if (objInfo != null & isCopyAudience)
                {
                    // Reads the original widget's audiences and assigns each one to the new object
                    // id through its own UpdateAudience call.
                    var audiences = _audienceManager.GetAudience(new Guid[] {widgetId});
                    if (audiences.Count > 0)
                    {
                        var updateAudiences = audiences
                                              .Select(a => new UpdateAudienceInfo
                                                                   {
                                                                       Audience = a.Value, ObjectIds = new[] {objInfo!.ObjectId}
                                                                   });

                        foreach (var updateAudience in updateAudiences)
                        {
                            _audienceManager.UpdateAudience(updateAudience);
                        }
                    }
                }

                // A full clear is used instead of a per-id clear, so every cached widget, template
                // and filter is rebuilt on the next read.
                ClearWidgetsCache();

                return objInfo!;
            }
        }
        #endregion

        /// <summary>
        /// Ignored widget types always pass. Otherwise the audience must be non-null and include
        /// the current user, and for a non-public workspace with a known owner the owner must also
        /// be in it. Example: a dialog with a null audience fails even in a public workspace.
        /// </summary>
        private bool CheckWidgetAudience(
            ContentWidgetBase widgetInfo,
            AudienceInfo? widgetAudience,
            IUserOwnership? ownership = null,
            bool isWorkspacePublic = true) =>
            IsIgnoredAudienceWidgetType(null, widgetInfo.WidgetType) ||
            (isWorkspacePublic || ownership == null || _audienceManager.CheckAudience(ownership, widgetAudience)) &&
            widgetAudience != null && _audienceManager.CheckAudience(_userProfile, widgetAudience);

        /// <summary>
        /// Returns true for list, landing page, card content, widget content and wizard types, with
        /// a null type treated as Preview. For other types, it returns true only when the named
        /// entity has no "PDRAudienceClass" table; this class always passes a null entity, which
        /// yields false.
        /// </summary>
        private bool IsIgnoredAudienceWidgetType(string? entityName, ContentWidgetType? widgetType)
        {
            int[] ignoredTypes =
            {
                (int)ContentWidgetType.List,
                (int)ContentWidgetType.LandingPage,
                (int)ContentWidgetType.CardContent,
                (int)ContentWidgetType.WidgetContent,
                (int)ContentWidgetType.Wizard
            };

            entityName ??= string.Empty;
            widgetType ??= ContentWidgetType.Preview;

            if (ignoredTypes.Contains((int) widgetType))
            {
                return true;
            }
            // application module default widget
            if (string.IsNullOrEmpty(entityName))
            {
                return false;
            }
            DataObjectInfo objInfo = _entitySchemaService.GetEntityStructure(entityName);
            return objInfo.Tables.All(fr => !"PDRAudienceClass".Equals(fr.Name, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// Passes getAll true, so the whole cache is taken before filtering.
        /// </summary>
        private IEnumerable<WidgetCacheItem> GetWidgetsFromCacheOrRepositoryAll() => GetWidgetsFromCacheOrRepository(true);

        /// <summary>
        /// Filters by EntityName; with no widget id, an entity without matches yields an empty
        /// result.
        /// </summary>
        private IEnumerable<WidgetCacheItem> GetWidgetsFromCacheOrRepositoryByEntity(string entity) => GetWidgetsFromCacheOrRepository(entity: entity);

        /// <summary>
        /// Goes through the id path with enabledOnly true and returns null when the widget is
        /// missing or filtered out.
        /// </summary>
        private WidgetCacheItem? GetWidgetFromCacheOrRepositoryById(Guid widgetId) => GetWidgetsFromCacheOrRepository(widgetId: widgetId).FirstOrDefault();

        /// <summary>
        /// Verifies that a dialog exists and is usable for an entity in one application. It
        /// requires read permission, an enabled dialog configured for the application, at least one
        /// such dialog passing the audience check, and at least one whose purpose is allowed; it
        /// returns an empty string on success and throws otherwise.
        /// </summary>
        public string CheckWidgetForApplication(string entityName, string applicationCode, int? dialogType)
        {
            var permissions = _securityManager.GetPermissions(entityName);
            if (permissions.CanRead == false)
            {
                throw new PandoraException(
                    "NoDialogDataAccessRead",
                    "The dialog cannot be opened due to missing Read Permission for the Configuration Item '{0}'. Please contact the Administrator for granting missing permissions",
                    entityName);
            }

            // Ensures the cache is populated, because this method reads _widgetsCache directly
            // instead of going through GetWidgetsFromCacheOrRepository.
            ReliveWidgetsCache();
            Dictionary<string, List<WidgetCacheItem>> widgetDicts;
            Locker.EnterReadLock();
            try
            {
                var allowedWidgetTypes = new[]{ ContentWidgetType.Dialog };
                // Groups enabled widgets of the entity by each application code they list, keeping
                // only dialogs ordered by Priority. Example: Applications "HR, IT" yields keys HR
                // and IT, and an empty Applications with code "IT" yields key IT.
                widgetDicts = _widgetsCache.Values
                    .Where(w => string.CompareOrdinal(w.EntityName, entityName) == 0)
                    .Where(item => item.Enabled)
                    .SelectMany(item =>
                    {
                        // A widget without applications counts for the caller's application
                        // code; the shared cache item is left unchanged.
                        var applications = string.IsNullOrEmpty(item.Applications) ? applicationCode ?? "" : item.Applications;

                        return applications.Replace(", ", ",").Split(",".ToCharArray(), StringSplitOptions.RemoveEmptyEntries).ToDictionary(x => x, _ => item);
                    })
                    .ToLookup(x => x.Key, x => x.Value)
                    .ToDictionary(x => x.Key, s => s.Where(x => allowedWidgetTypes.Contains(x.WidgetType)).OrderBy(x => x.Priority).ToList());
            }
            finally
            {
                Locker.ExitReadLock();
            }

            // A key is created even when its filtered dialog list is empty, so a zero count means
            // the entity has no enabled widget at all.
            if (widgetDicts.Count == 0)
            {
                throw new PandoraException(true, "DialogIsNotFound", "Dialog is not found");
            }

            var isAudiencePassed = false;
            var permissionPurposeIsAllowed = false;
            var permissionPurposeMode = ModificationMode.PurposeAllowed;

            if (widgetDicts.ContainsKey(applicationCode) && widgetDicts[applicationCode].Count > 0)
            {
                var workspaceOwnership = _workspaceService.GetWorkspaceOwnership();
                var isWorkspacePublic = _workspaceService.IsWorkspacePublic();
                foreach (var widget in widgetDicts[applicationCode])
                {
                    var isAudienceAllowed = CheckWidgetAudience(widget.ToContentWidgetBase(), widget.Audience,
                        workspaceOwnership, isWorkspacePublic);

                    if (isAudienceAllowed)
                    {
                        // Once one widget allows the purpose, later widgets are not evaluated, so
                        // permissionPurposeMode keeps the value from the last widget that was
                        // checked.
                        permissionPurposeIsAllowed = permissionPurposeIsAllowed || GetPermissionPurpose(permissions, widget, dialogType, ref permissionPurposeMode);
                    }

                    // One widget passing the audience check is enough to avoid the audience error.
                    isAudiencePassed |= isAudienceAllowed;
                }

                if (!isAudiencePassed)
                {
                    throw new PandoraException("DialogNotAllowed", "Dialog is not available by Audience");
                }

                if (!permissionPurposeIsAllowed)
                {
                    // PurposeCreate selects the message argument "edit" and PurposeEdit selects
                    // "create"; the default mode gives the generic data-operations error.
                    throw permissionPurposeMode switch
                    {
                        ModificationMode.PurposeCreate => new PandoraException("DialogShouldBePurpose", "Dialog purpose should be allowed for {0}", "edit"),
                        ModificationMode.PurposeEdit => new PandoraException("DialogShouldBePurpose", "Dialog purpose should be allowed for {0}", "create"),
                        _ => new PandoraException("NoDialogDataOperations", "You do not have sufficient permissions for data creating/editing with this dialog")
                    };
                }
            }
            else
            {
                throw new PandoraException("NoApplicationConfigured",
                    "Dialog is not configured for current application");
            }

            return string.Empty;
        }

        /// <summary>
        /// Merges a widget's customization diffs. For a non-system widget, its data model and
        /// non-visual layout are merged into new full versions; for a system widget, the diffs are
        /// consolidated instead. Each view follows its own IsSystem flag, and the result is saved
        /// through the repository.
        /// </summary>
        public void MergeCustomizations(Guid widgetId)
        {
            var customizationsInfo = _widgetRepository.GetCustomizationsInfo(widgetId);
            var mergeCustomizationsInfo = new UpdateMergeCustomizationsInfo
            {
                NewDataModel = customizationsInfo.IsSystem
                    ? null
                    : MergeCustomizationsHelper.MergeDataModelToOriginal(customizationsInfo.DataModelOriginal, customizationsInfo.DataModelDiffs),
                NewNonVisual = customizationsInfo.IsSystem
                    ? null
                    : MergeCustomizationsHelper.MergeLayoutToOriginal(customizationsInfo.NonVisualOriginal, customizationsInfo.NonVisualDiffs),
                NewViewLayouts = customizationsInfo.Views
                    .Where(v => !v.IsSystem)
                    .ToDictionary(
                        v => v.ViewId,
                        v => MergeCustomizationsHelper.MergeLayoutToOriginal(v.OriginalLayout, v.Diffs)),

                DataModelDiff = customizationsInfo.IsSystem
                    ? MergeCustomizationsHelper.MergeDataModelDiffs(customizationsInfo.DataModelOriginal, customizationsInfo.DataModelDiffs)
                    : null,
                NonVisualDiff = customizationsInfo.IsSystem
                    ? MergeCustomizationsHelper.MergeDataModelDiffs(customizationsInfo.NonVisualOriginal, customizationsInfo.NonVisualDiffs)
                    : null,
                ViewDiffs = customizationsInfo.Views
                    .Where(v => v.IsSystem)
                    .ToDictionary(
                        v => v.ViewId,
                        v => MergeCustomizationsHelper.MergeLayoutDiffs(v.OriginalLayout, v.Diffs.ToArray())),

                IsSystem = customizationsInfo.IsSystem
            };

            _widgetRepository.UpdateMergedCustomizations(widgetId, mergeCustomizationsInfo);
        }

        /// <summary>
        /// Previews need read permission. A create dialog is refused when dialogType is 2, and an
        /// edit dialog is refused when dialogType is 1 unless it is the profile dialog. Example: a
        /// create dialog with CanCreate true and dialogType 2 sets mode to PurposeCreate and
        /// returns false, while wizard purposes and other types follow the visible switch.
        /// </summary>
        private static bool GetPermissionPurpose(EntityOperationPermissions permissions, WidgetCacheItem widget, int? dialogType, ref ModificationMode mode)
        {
            switch (widget.WidgetType)
            {
                case ContentWidgetType.Preview:
                    return permissions.CanRead;
                case ContentWidgetType.Dialog:
                    switch (((ContentWidgetDialogPurpose)widget.Purpose))
                    {
                        case ContentWidgetDialogPurpose.Create:
                            if (dialogType == 2 && permissions.CanCreate)
                            {
                                mode = ModificationMode.PurposeCreate;
                            }

                            return permissions.CanCreate && dialogType != 2;
                        case ContentWidgetDialogPurpose.WizardCreate:
                        case ContentWidgetDialogPurpose.Wizard:
                            return permissions.CanCreate || permissions.CanEdit || ProfileDialogId == widget.Id;
                        case ContentWidgetDialogPurpose.Edit:
                            if (dialogType == 1 && permissions.CanEdit)
                            {
                                mode = ModificationMode.PurposeEdit;
                            }

                            // Precedence gives (CanEdit && dialogType != 1) || profile dialog; the
                            // lifted comparison is false when ProfileDialogId is null.
                            return permissions.CanEdit && dialogType != 1 || ProfileDialogId == widget.Id;
                    }

                    break;
            }

            return false;
        }

        /// <summary>
        /// Core read path: it ensures the cache is loaded, picks candidates (all, by exact entity,
        /// or by id with repository fallback), filters by enabled flag, audience and license, and
        /// returns localized shallow copies so the cached items are not modified.
        /// </summary>
        private IEnumerable<WidgetCacheItem> GetWidgetsFromCacheOrRepository(bool getAll = false,
            string? entity = null, Guid? widgetId = null, bool enabledOnly = true)
        {
            var widgets = new List<WidgetCacheItem>();

            ReliveWidgetsCache();

            // Workspace ownership and publicity are read once per call and reused for every
            // audience check below.
            var workspaceOwnership = _workspaceService.GetWorkspaceOwnership();

            var isWorkspacePublic = _workspaceService.IsWorkspacePublic();

            if (getAll)
            {
                Locker.EnterReadLock();
                try
                {
                    widgets = _widgetsCache.Values.ToList();
                }
                finally
                {
                    Locker.ExitReadLock();
                }
            }
            else
            {
                if (!string.IsNullOrEmpty(entity))
                {
                    Locker.EnterReadLock();
                    try
                    {
                        widgets = _widgetsCache.Values
                            .Where(w => string.CompareOrdinal(w.EntityName, entity) == 0)
                            .ToList();
                    }
                    finally
                    {
                        Locker.ExitReadLock();
                    }
                }

                // The id lookup runs only when the entity filter matched nothing or no entity was
                // given; the id path also checks the audience before adding the widget.
                if (widgets.Count == 0 && widgetId.HasValue && widgetId != Guid.Empty)
                {
                    var widget = GetWidgetFromCacheOrRepository(widgetId.Value, enabledOnly);
                    if (widget != null)
                    {
                        if (widget.Id == Guid.Empty)
                        {
                            throw new PandoraException("WidgetIdEmpty", "Widget Id is not set");
                        }

                        // On the id path an audience denial throws a type-specific error, whereas
                        // the collection paths below drop such widgets silently.
                        if (!CheckWidgetAudience(widget.ToContentWidgetBase(), widget.Audience, workspaceOwnership, isWorkspacePublic))
                        {
                            throw widget.WidgetType switch
                            {
                                ContentWidgetType.Dialog => new PandoraException("DialogNotAllowed", "Dialog is not available by Audience"),
                                ContentWidgetType.Wizard => new PandoraException("WizardNotAllowed", "Wizard is not available by Audience"),
                                ContentWidgetType.Widget => new PandoraException("WidgetNotAllowed", "Widget is not available by Audience"),
                                ContentWidgetType.Preview => new PandoraException("PreviewNotAllowed", "Preview is not available by Audience"),
                                ContentWidgetType.LandingPage => new PandoraException("LandingPageNotAllowed", "Landing Page is not available by Audience"),
                                ContentWidgetType.List => new PandoraException("DatasetViewNotAllowed", "Dataset View is not available by Audience"),
                                _ => new PandoraException("ContentWidgetNotAllowed", "ContentWidget is not available by Audience")
                            };
                        }
                        widgets.Add(widget);
                    }
                }
            }

            // With enabledOnly false, disabled widgets are kept; the audience check runs again for
            // id-path items, and they pass because they passed above with the same inputs.
            var result = widgets
                .Where(item => (item.Enabled || !enabledOnly) && CheckWidgetAudience(item.ToContentWidgetBase(), item.Audience, workspaceOwnership, isWorkspacePublic));

            result = LicenseCheck.FilterLicensedItems(result);

            widgets = result.ToList();

            // Localization writes to copies, so the shared cache items keep their stored titles.
            var value = widgets.Select(w => ShallowCopy(w)).ToArray();

            // FinishTitle, entity display name and Widget titles are localized in this order on
            // the copies, using the current thread culture.
            LocalizeWidgetsFinishTitle(value);

            LocalizeWidgetsDisplayName(value);

            LocalizeWidgetTitles(value);

            return value;
        }

        /// <summary>
        /// MemberwiseClone is protected on object, so it is called through reflection to copy
        /// instances from outside their class.
        /// </summary>
        private static readonly MethodInfo MemberwiseCloneMethod =
            typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);

        /// <summary>
        /// Produces a new object with the same field values; reference fields such as localization
        /// arrays stay shared with the cached item, so only reassigned fields are private to the
        /// copy.
        /// </summary>
        internal static T ShallowCopy<T>(T source) where T : class =>
            (T)MemberwiseCloneMethod.Invoke(source, null);

        /// <summary>
        /// Bulk-loads all widgets when the cache is empty. The count is checked under the
        /// upgradeable lock and again after taking the write lock; the widgets are read in an
        /// invariant-culture scope, and their FinishTitle localizations are fetched in one call. An
        /// empty repository result leaves the cache empty, so the next call tries again.
        /// </summary>
        private void ReliveWidgetsCache()
        {
            Locker.EnterUpgradeableReadLock();
            try
            {
                if (_widgetsCache.Count > 0)
                {
                    return;
                }

                Locker.EnterWriteLock();
                try
                {
                    if (_widgetsCache.Count > 0)
                    {
                        return;
                    }

                    ContentWidgetBase[] widgets;
                    using (_resolver.Get<IInvariantCultureContext>())
                    {
                        widgets = _widgetRepository.GetWidgets();
                    }

                    var widgetIds = widgets.Select(w => w.Id).ToArray();
                    var localizations = GetWidgetsLocalization(widgetIds);
                    foreach (var sourceWidget in widgets)
                    {
                        // Widgets without FinishTitle localizations keep the item's default
                        // FinishTitleLocalizations value.
                        var widgetCacheItem = new WidgetCacheItem(sourceWidget);
                        if (localizations!.TryGetValue(sourceWidget.Id, out var finishTitleLocalization))
                        {
                            widgetCacheItem.FinishTitleLocalizations = finishTitleLocalization;
                        }

                        AddWidgetToCacheUnsafe(widgetCacheItem);
                    }
                }
                finally
                {
                    Locker.ExitWriteLock();
                }
            }
            finally
            {
                Locker.ExitUpgradeableReadLock();
            }
        }

        /// <summary>
        /// Returns null for Guid.Empty or a widget the repository lacks. A cache miss is loaded in
        /// an invariant-culture scope with its FinishTitle localizations and added; if another
        /// thread added the id first, the cached entry is kept, but this call returns its own new
        /// item.
        /// </summary>
        private WidgetCacheItem? GetWidgetFromCacheOrRepository(Guid widgetId, bool enabledOnly = true)
        {
            if (widgetId == Guid.Empty)
            {
                return null;
            }

            ReliveWidgetsCache();

            var widget = GetCachedWidget(widgetId);
            if (widget is not null)
            {
                return widget;
            }

            ContentWidgetBase? source;
            using (_resolver.Get<IInvariantCultureContext>())
            {
                source = _widgetRepository.Get(widgetId, enabledOnly);
            }
            if (source is null)
            {
                return null;
            }

            widget = new WidgetCacheItem(source)
            {
                FinishTitleLocalizations = GetWidgetsLocalization(new[] { widgetId })?.Values.FirstOrDefault()
            };

            AddWidgetToCache(widget);

            return widget;
        }

        /// <summary>
        /// Uses the upgradeable lock, so lookups here run one at a time against other upgradeable
        /// holders but concurrently with plain readers.
        /// </summary>
        private WidgetCacheItem? GetCachedWidget(Guid widgetId)
        {
            Locker.EnterUpgradeableReadLock();
            try
            {
                return _widgetsCache.TryGetValue(widgetId, out var item) ? item : null;
            }
            finally
            {
                Locker.ExitUpgradeableReadLock();
            }
        }

        /// <summary>
        /// Sets EntityDisplayName from the schema type's current-culture display name, or null when
        /// the type is not found; entities prefixed with "service_" are skipped.
        /// </summary>
        private void LocalizeWidgetsDisplayName(IReadOnlyCollection<WidgetCacheItem>? widgets)
        {
            if (widgets is null || widgets.Count == 0)
            {
                return;
            }

            foreach (var widgetItem in widgets)
            {
                var ci = widgetItem.EntityName;
                if (!string.IsNullOrEmpty(ci) && !ci.StartsWith("service_"))
                {
                    // service_PDRContentWidgetTypeDialog widget are not manageable by Valnonex metadata
                    widgetItem.EntityDisplayName = _schemaService.GetSpsTypeByName(ci)?.CurrentCultureDisplayName;
                }
            }
        }

        /// <summary>
        /// Picks the FinishTitle translation for the current culture LCID, falling back to its
        /// parent. Example: with culture fr-CA and only fr (12) stored, the fr value is used; with
        /// no match, the stored FinishTitle is kept.
        /// </summary>
        private static void LocalizeWidgetsFinishTitle(IReadOnlyCollection<WidgetCacheItem>? widgets)
        {
            if (widgets is null || widgets.Count == 0)
            {
                return;
            }

            foreach (var widget in widgets)
            {
                var translations = widget.FinishTitleLocalizations;
                if (translations is null || translations.Length == 0)
                {
                    continue;
                }

                var locAttr = Array.Find(translations, l => string.CompareOrdinal(l.AttributeName, FinishTitleAttrName) == 0);
                if (locAttr?.Translations == null)
                {
                    continue;
                }

                var allTranslations = locAttr.Translations.ToList();
                var locValue = allTranslations.Find(l => l.Lcid == Thread.CurrentThread.CurrentCulture.LCID);
                if (locValue == null)
                {
                    locValue = allTranslations.Find(l => l.Lcid == Thread.CurrentThread.CurrentCulture.Parent.LCID);
                }

                if (locValue != null)
                {
                    widget.FinishTitle = locValue.Value;
                }
            }
        }

        /// <summary>
        /// Localizes titles only for Widget-type items, matched by WidgetId against a map loaded
        /// once and held in _localizationCache. The exact culture is preferred over the parent, and
        /// a null map or missing translation keeps the stored Title.
        /// </summary>
        private void LocalizeWidgetTitles(IReadOnlyCollection<WidgetCacheItem> widgets)
        {
            var localizationResult = _localizationCache.AddOrGetExisting("WidgetTitleLocalizationKey",
                () =>_dataLocalizationRepository.GetLocalization("PDRContentWidgetClassWidget", new[] {"Title"}, null));
            if (localizationResult == null)
            {
                return;
            }

            foreach (var widget in widgets.Where(w => w.WidgetType == ContentWidgetType.Widget))
            {
                if (!localizationResult.TryGetValue(widget.WidgetId, out var localizations))
                {
                    continue;
                }

                // The attribute name is matched case-insensitively here, unlike the ordinal match
                // used for FinishTitle.
                var locAttr = Array.Find(localizations,
                    loc => loc.AttributeName.Equals("Title", StringComparison.InvariantCultureIgnoreCase));

                var translations = locAttr?.Translations.ToList();
                if (translations == null)
                {
                    continue;
                }

                var culture = Thread.CurrentThread.CurrentCulture;

                var currentCultureValue = translations.Find(l => l.Lcid == culture.LCID)
                                          ?? translations.Find(l => l.Lcid == culture.Parent.LCID);

                if (currentCultureValue?.Value != null)
                {
                    widget.Title = currentCultureValue.Value;
                }
            }
        }

        /// <summary>
        /// Loads the FinishTitle attribute localizations for the given widget ids in one repository
        /// call, keyed by widget id.
        /// </summary>
        private Dictionary<Guid, LocalizationDataAttribute[]>? GetWidgetsLocalization(Guid[] widgetsObjectId)
        {
            return _dataLocalizationRepository.GetLocalization("PDRContentWidgetClassWizard", new[] {FinishTitleAttrName}, widgetsObjectId, true);
        }

        /// <summary>
        /// Uses the transformed widget, so the template seen by the filter service matches the one
        /// clients receive.
        /// </summary>
        public SourceFilter GetFilterTemplateDetails(Guid widgetId, Guid sourceId)
        {
            var widgetData = GetWidgetTransform(widgetId);

            return _sourceFilterService.GetFilterTemplateDetails(widgetData!, sourceId);
        }

        /// <summary>
        /// When reset is disallowed, a non-admin needs the "allow-reset-filter" permission on the
        /// path. An empty expression returns null for admins and an empty string for others; an
        /// expression that names a custom filter entity is replaced by that entity's expression;
        /// the result is returned only when a synthetic filter applies and is null otherwise.
        /// </summary>
        public string? GetFilterExpression(ContentWidgetViewControlPath filterPath, bool allowFilterExpression = true)
        {
            var widgetData = GetWidgetTemplate(filterPath.WidgetId)!;

            if (!allowFilterExpression && !_templateService.CheckParametrizedExpressionPermission(widgetData.Template.Id, filterPath, "allow-reset-filter")
                                       && !_userProfile.IsAdmin)
            {
                throw new PandoraException("AllowResetParametrizedFilterExpression", "Resetting filter expression is not allowed.");
            }

            // The template service returns both the parsed expression and whether the path carries
            // a synthetic filter; the flag decides whether anything is returned at the end.
            var (parsedFilterExpression, withSyntheticFilter) = _templateService.GetParametrizedExpression(widgetData.Template.Id, filterPath);

            if (string.IsNullOrEmpty(parsedFilterExpression))
            {
                return _userProfile.IsAdmin ? null : string.Empty;
            }

            if (_customFilterExpressionService.TryGetCustomFilterEntityById(parsedFilterExpression!, out var customFilterEntity))
            {
                parsedFilterExpression = customFilterEntity.FilterExpression;
            }

            return withSyntheticFilter ? parsedFilterExpression : null;
        }

        #endregion
    }
}
