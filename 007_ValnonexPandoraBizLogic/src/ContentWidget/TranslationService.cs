/*
 * Keeps an in-memory cache of localizable items, guarded by a lock, and writes edited translations
 * back through the repository that matches each item's type. The items are UI strings, schema
 * display names, pickup values and per-record data from selected classes. LoadAllToCache fills the
 * cache once. It reads the class black and white lists and the application names before running
 * the loaders that depend on them, and the cache readers and the update method call it before they
 * do anything else. SetGenericDataConfig changes which data classes are localized, then drops or
 * loads only those classes' items instead of reloading everything. The service also builds locale
 * previews and a language tree from .NET culture data.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;
using Valnonex.Common;
using Valnonex.Common.Collections;
using Valnonex.Pandora.BizLogic.ContentWidget.Customization;
using Valnonex.Pandora.Contracts;
using Valnonex.Pandora.Contracts.Internationalization;
using Valnonex.Pandora.Persistence.Contracts;
using Valnonex.Persistence.Contracts;
using talnerex.SPS.Security;
using LanguageInfo = Valnonex.Contracts.Platform.Globalization.LanguageInfo;

namespace Valnonex.Pandora.BizLogic.ContentWidget
{
    public partial class TranslationService : ITranslationService
    {
        private readonly ILocalizationStringRepository _localizationRepository;
        private readonly IWidgetLocalization _widgetLocalization;
        private readonly ISchemaLocalizationRepository _schemaLocalizationRepository;
        private readonly IPickupLocalizationRepository _pickupLocalizationRepository;
        private readonly IDataLocalizationRepository _dataLocalizationRepository;
        private readonly IApplicationRelationsRepository _applicationRelationsRepository;
        private readonly ICultureConfuguration _globalSettings;
        private readonly IEntityDataService _entityDataService;
        private readonly IGlobalConfigurationRepository _globalConfigurationRepository;
        private readonly ITemplateManager _templateManager;
        private readonly INavigationService _navigationService;
        private readonly IContentWidgetCommonService _widgetCommonService;
        private readonly IDbProvider _dbProvider;
        private readonly ILog _logger;
        /// <summary>
        /// Any data class with more records than this is left out of generic localization by
        /// SetGenericDataConfig, and CheckGenericDataConfig reports it.
        /// </summary>
        private const int LocalizableClassRecordsLimit = 50000;
        /// <summary>
        /// Items keyed by LocalizationItem.Id. The dictionary comes from the cache provider under a
        /// fixed name, and every load, remove and update works on this one instance.
        /// </summary>
        private readonly IDictionary<string, LocalizationItem> _localizationItems;
        /// <summary>
        /// Set only at the end of a full load in LoadAllToCache and cleared by ReloadCache. While
        /// it is true, later LoadAllToCache calls return without doing anything.
        /// </summary>
        private bool _isLoaded;

        /// <summary>
        /// Asks the repository again on every access. It maps application ids to the names that get
        /// joined into each item's Applications text.
        /// </summary>
        private IDictionary<Guid, string> Applications => _applicationRelationsRepository.GetApplications();

        /// <summary>
        /// Recursion is needed because ReloadCache holds the write lock while it calls
        /// LoadAllToCache, which then takes the upgradeable and write locks again on the same
        /// thread.
        /// </summary>
        private readonly ReaderWriterLockSlim _lockSlim = new ReaderWriterLockSlim(LockRecursionPolicy.SupportsRecursion);

        /// <summary>
        /// Comma-separated class names from global configuration. It is passed to the schema and
        /// pickup loaders and excluded from the generic-data resource list.
        /// </summary>
        private readonly HashSet<string> _classesBlackList = new HashSet<string>();
        /// <summary>
        /// Classes that are excluded from the generic-data resource list even when they are not
        /// blacklisted. Their items come only from the dedicated loaders.
        /// </summary>
        private readonly HashSet<string> _manuallyProcessedClasses = new HashSet<string>
        {
            "PDRLocalizationStringClass",
            "PDRActionClassBase",
            "PDRApplicationClassBase",
            "PDRContentWidgetClassBase",
            "PDRContentWidgetTemplateView",
            "PDRNavigationItemClassBase",
            "PDRDataQueryClassColumn",
            "PDRContentStructureClassBase",
            "PDRContentWidgetClassDialog",
            "PDRContentWidgetClassEmailProperty",
            "PDRContentWidgetClassWizard",
            "PDRControlDescriptorClassBase",
            "PDRControlDescriptorClassProperty",
            "PDRDataQueryClassFilter"
        };
        /// <summary>
        /// Not readonly because SetGenericDataConfig swaps in a whole new set under the write lock
        /// instead of changing the existing one.
        /// </summary>
        private HashSet<string> _classesWhiteList = new HashSet<string>();

        public TranslationService(
            IWidgetLocalization widgetLocalization,
            ILocalizationStringRepository localizationRepository,
            ICultureConfuguration globalSettings,
            IEntityDataService entityDataService,
            IDataLocalizationRepository dataLocalizationRepository,
            IApplicationRelationsRepository applicationRelationsRepository,
            ISchemaLocalizationRepository schemaLocalizationRepository,
            IPickupLocalizationRepository pickupLocalizationRepository,
            ITemplateManager templateManager,
            IGlobalConfigurationRepository globalConfigurationRepository,
            INavigationService navigationService,
            IContentWidgetCommonService widgetCommonService,
            IDbProvider dbProvider,
            ICacheProvider cacheProvider
            )
        {
            _widgetLocalization = widgetLocalization;
            _localizationRepository = localizationRepository;
            _globalSettings = globalSettings;
            _entityDataService = entityDataService;
            _dataLocalizationRepository = dataLocalizationRepository;
            _applicationRelationsRepository = applicationRelationsRepository;
            _schemaLocalizationRepository = schemaLocalizationRepository;
            _pickupLocalizationRepository = pickupLocalizationRepository;
            _globalConfigurationRepository = globalConfigurationRepository;
            _templateManager = templateManager;
            _navigationService = navigationService;
            _widgetCommonService = widgetCommonService;
            _dbProvider = dbProvider;
            // The logger comes from the static factory rather than from an injected dependency.
            _logger = LogFactory.GetLog(nameof(TranslationService));

            // A named dictionary from the cache provider. This instance still starts with
            // _isLoaded false, so the first reader triggers a full load.
            _localizationItems = cacheProvider.CreateDictionary<string, LocalizationItem>("TranslationService_LocalizationItems");
            _isLoaded = false;
        }

        /// <summary>
        /// The first item stored under an Id wins. A later duplicate is only logged, even if its
        /// Value is empty. A new item with a null or empty Value is never cached.
        /// </summary>
        private void AddItemToCache(IDictionary<string, LocalizationItem> itemsCache, LocalizationItem item)
        {
            if (itemsCache.ContainsKey(item.Id))
                _logger.Warning("Duplicate localization strings key " + item.Id);
            else if (!string.IsNullOrEmpty(item.Value))
                itemsCache.Add(item.Id, item);
        }

        private void LoadLocalizationGlobalConfig()
        {
            // Split(',') turns an empty setting into a set holding one empty name. Clearing first
            // means a repeated load replaces the list instead of adding to it.
            var classesBlackList = _globalConfigurationRepository.GetLocalizationBlackList();
            _classesBlackList.Clear();
            foreach (var className in classesBlackList.Split(','))
                _classesBlackList.Add(className);

            // The white list is loaded the same way. It limits which data classes
            // GetLocalizableDataResourcesList returns.
            var localizationClassesList = _globalConfigurationRepository.GetLocalizationClassesList();
            _classesWhiteList.Clear();
            foreach (var className in localizationClassesList.Split(','))
                _classesWhiteList.Add(className);
        }

        private void LoadLocalizationString(IDictionary<string, LocalizationItem> itemsCache)
        {
            // Relies on LoadItemsToApplicationsRelations having run first, because the application
            // names are looked up through Applications below.
            var data = _localizationRepository.GetAllStringsAndTranslations();
            foreach (var item in data)
            {
                if (item.RelatedWidgets != null)
                {
                    // Each related widget id expands to the applications that use it, and each
                    // application id is mapped to its name. For example, widgets W1 in apps A and
                    // B and W2 in app B give "A,B", since Distinct removes the repeated B.
                    item.Applications = string.Join(",", item.RelatedWidgets.Keys
                        .SelectMany(lw => _applicationRelationsRepository.GetWidgetUsedInAppsList(lw), (lw, a) => Applications[a])
                        .Distinct());
                }
                AddItemToCache(itemsCache, item);
            }
        }

        private void LoadSchemaLocalizationItems(IDictionary<string, LocalizationItem> itemsCache, ICollection<string> classNames = null)
        {
            // Class and attribute display names skip blacklisted classes. When classNames is
            // given, the request is limited to those classes. Type display names are loaded
            // without any filter.
            var classLocalization = _schemaLocalizationRepository.GetClassesAndAttributesDisplayNames(_classesBlackList, classNames);
            foreach (var item in classLocalization)
            {
                AddItemToCache(itemsCache, item);
            }

            var typesLocalization = _schemaLocalizationRepository.GetTypesDisplayNames();
            foreach (var item in typesLocalization)
                AddItemToCache(itemsCache, item);
        }

        private void LoadPickups(IDictionary<string, LocalizationItem> itemsCache)
        {
            // Pickup values are loaded only here. RemoveDataFromCache keeps them when a class
            // leaves the white list.
            var pickupsData = _pickupLocalizationRepository.GetPickupsLocalizableData(_classesBlackList);
            foreach (var item in pickupsData)
                AddItemToCache(itemsCache, item);
        }

        private void LoadLocalizableData(IDictionary<string, LocalizationItem> itemsCache, ICollection<string> classNames = null)
        {
            // Only resources marked as included are loaded. When classNames is set, for example
            // the classes just added by SetGenericDataConfig, only those classes are read.
            var localizableDataResourcesList = GetLocalizableDataResourcesList(includedOnly: true);
            foreach (var localizableData in localizableDataResourcesList
                .Where(d => classNames == null || classNames.Contains(d.ClassName)))
            {
                // The empty Guid array and the null argument are passed the same way for every
                // class. Each row is built as a LocalizationItemGenericData, which is what
                // RemoveDataFromCache later matches on.
                var dataItems =
                    _dataLocalizationRepository.GetLocalization(localizableData.ClassName, localizableData.Attributes, Array.Empty<Guid>(), null,
                        constructLocalItemFunc: () => new LocalizationItemGenericData());
                if (dataItems == null) continue;

                foreach (var item in dataItems)
                    AddItemToCache(itemsCache, item);
            }
        }

        /// <summary>
        /// Has the Action&lt;LocalizationItem&gt; shape of LoadSystemData's prepareItem. It adds
        /// the item's own ObjectId to WidgetIds, so updating the item later refreshes that widget
        /// in ProcessRelatedWidgetsOnUpdate.
        /// </summary>
        private static void FillWidgetsIdWithObjectId(LocalizationItem item)
        {
            item.WidgetIds.Add(item.ObjectId);
        }

        private void LoadSystemData(
            string className,
            string[] attributes,
            IDictionary<string, LocalizationItem> itemsCache,
            Func<Guid, IEnumerable<Guid>> applicationListFunction = null,
            Action<LocalizationItem> prepareItem = null)
        {
            // Builds LocalizationItemSystemData rows for a single class and the given attributes.
            // A null result means nothing is added.
            var dataItems =
                _dataLocalizationRepository.GetLocalization(className, attributes, Array.Empty<Guid>(), null,
                    constructLocalItemFunc: () => new LocalizationItemSystemData());
            if (dataItems == null) return;

            foreach (var item in dataItems)
            {
                // applicationListFunction gets the item's RecordId and returns application ids,
                // which are mapped to names. Without the function, Applications stays null instead
                // of becoming an empty string.
                var applications = applicationListFunction?.Invoke(item.RecordId);
                item.Applications = applications == null ? null :
                    string.Join(",", applications.Select(a => Applications[a]));
                // prepareItem runs before AddItemToCache, so any changes it makes, such as filling
                // WidgetIds, are in the cached item.
                prepareItem?.Invoke(item);
                AddItemToCache(itemsCache, item);
            }
        }

        private void LoadItemsToApplicationsRelations()
        {
            // Init has to run before Applications is read here and by the other loaders. The
            // static AllApplications then holds every application name joined by commas.
            _applicationRelationsRepository.Init();
            LocalizationItem.AllApplications = string.Join(",", Applications.Values);
        }

        private void OnGlobalSettingsChanged(
            HashSet<string> removedClasses, HashSet<string> addedClasses)
        {
            // Holding the write lock across both steps means no reader sees the cache with the
            // removed classes gone but the added classes not yet loaded.
            _lockSlim.EnterWriteLock();
            try
            {
                RemoveDataFromCache(_localizationItems, removedClasses);
                LoadDataIntoCache(_localizationItems, addedClasses);
            }
            finally
            {
                _lockSlim.ExitWriteLock();
            }
        }

        private static void RemoveDataFromCache(
            IDictionary<string, LocalizationItem> itemsCache,
            ICollection<string> removedClasses)
        {
            // Nothing happens for a null or empty cache or an empty removal set.
            if (itemsCache == null || itemsCache.Count == 0 || removedClasses == null || removedClasses.Count == 0)
                return;

            // Only generic-data items of removed classes are dropped, and pickups are kept because
            // LoadPickups loads them separately. The keys are copied with ToArray before removal
            // so the dictionary is not changed while it is being enumerated.
            var itemsToRemove = itemsCache.Where(e =>
                    e.Value is LocalizationItemGenericData dataItem
                    && removedClasses.Contains(dataItem.DataClassName)
                    && dataItem.LocalizationItemType != LocalizationItemType.Pickup)
                .Select(e => e.Key).ToArray();

            foreach (var key in itemsToRemove)
                itemsCache.Remove(key);
        }

        private void LoadDataIntoCache(IDictionary<string, LocalizationItem> itemsCache, ICollection<string> addedClasses)
        {
            // Loads only the added classes through LoadLocalizableData. That loader reads the
            // current white list, so it must run after _classesWhiteList has been replaced.
            if (itemsCache != null && addedClasses != null && addedClasses.Count > 0)
                LoadLocalizableData(itemsCache, addedClasses);
        }

        public IEnumerable<LocalizableDataResource> GetLocalizableDataResourcesList(bool includedOnly = false)
        {
            // The exclusion set is the union of the configured blacklist and the manually
            // processed classes, so a class in either one is never returned.
            var excludedClassesList = new HashSet<string>(_classesBlackList.Union(_manuallyProcessedClasses));
            return _dataLocalizationRepository.GetLocalizableDataResourcesList(excludedClassesList, _classesWhiteList, includedOnly);
        }

        public void SetGenericDataConfig(IEnumerable<LocalizableDataResource> classList)
        {
            // Keeps classes that are included and have at most LocalizableClassRecordsLimit
            // records. A class with 50001 records is dropped from the new list without an error,
            // which is why CheckGenericDataConfig exists.
            var updatedList = new HashSet<string>(classList
                .Where(c => c.IsIncluded && (_globalConfigurationRepository.GetRecordCount(c.ClassName) <= LocalizableClassRecordsLimit))
                .Select(c => c.ClassName));
            var newClassesWhiteListChanged = false;
            HashSet<string> addedClasses = null;
            HashSet<string> removedClasses = null;
            _lockSlim.EnterUpgradeableReadLock();
            try
            {
                // Compares both ways, so adding a class, removing a class or swapping one for
                // another all count as a change. An identical set does nothing.
                if (updatedList.Any(c => !_classesWhiteList.Contains(c)) ||
                    _classesWhiteList.Any(c => !updatedList.Contains(c)))
                {
                    // The comma-joined new list is saved before the in-memory set is replaced.
                    // Added and removed classes are computed against the old set, so they must be
                    // taken before the assignment below.
                    _globalConfigurationRepository.SetLocalizationClassesList(string.Join(",", updatedList));
                    addedClasses = new HashSet<string>(updatedList.Where(c => !_classesWhiteList.Contains(c)));
                    removedClasses = new HashSet<string>(_classesWhiteList.Where(c => !updatedList.Contains(c)));
                    newClassesWhiteListChanged = true;

                    // The upgradeable read lock blocks other writers during the comparison. The
                    // write lock is taken only for the swap itself.
                    _lockSlim.EnterWriteLock();
                    try
                    {
                        _classesWhiteList = updatedList;
                    }
                    finally
                    {
                        _lockSlim.ExitWriteLock();
                    }
                }
            }
            finally
            {
                _lockSlim.ExitUpgradeableReadLock();
            }
            if (newClassesWhiteListChanged)
            {
                // Runs after the upgradeable lock is released and takes its own write lock to
                // change the cache by the calculated difference.
                OnGlobalSettingsChanged(removedClasses, addedClasses);
            }
        }

        public string CheckGenericDataConfig(IEnumerable<LocalizableDataResource> classList)
        {
            // A fixed key for the localized message. The message is formatted with the record
            // limit as argument 0 and the comma-separated overflow class names as argument 1.
            var tableName = Guid.Parse("117beb4b-c4fc-44ed-9152-867cd35d8a25");
            var overflow = new List<string>();
            // The counterpart of SetGenericDataConfig's filter: it collects included classes with
            // more than LocalizableClassRecordsLimit records. When there are none it returns null.
            overflow.AddRange(classList
                .Where(c => c.IsIncluded && (_globalConfigurationRepository.GetRecordCount(c.ClassName) > LocalizableClassRecordsLimit))
                .Select(c => c.ClassName));
            if (overflow.Count > 0)
            {
                var localizedMessage = _widgetLocalization.GetLocalString(tableName, (CultureInfo)null);
                return string.Format(localizedMessage, LocalizableClassRecordsLimit, string.Join(", ", overflow));
            }
            return null;
        }

        public IEnumerable<LocaleInfo> GetLocalesList(int? languageValue, bool? filterExisting = false, Guid? cultureGuid = null)
        {
            // Finds the language pickup entry whose Value equals languageValue, and takes its
            // CultureSymbol extension as a two-letter language code. With no languageValue or no
            // match, cultureSymbol stays null.
            var culture = languageValue != null ? _entityDataService
                .GetEnumeration("SPSSystemPickupLanguage").Values
                .FirstOrDefault(l => l.Value == languageValue.Value) : null;
            var cultureSymbol = culture?.Extentions["CultureSymbol"].ToString();

            var sysCultures = GetAllCultures();

            if (filterExisting == true)
            {
                // cultureGuid leaves one configured language out of the comparison, so its own
                // culture stays available.
                var existingCultures = _globalSettings.GetAllLanguages(LanguageFilter.All)
                    .Where(l => cultureGuid == null || l.Id != cultureGuid.Value).ToArray();
                // Drops any culture whose LCID matches a configured language. For a base language
                // in a group, it also drops the culture that is that language's parent.
                sysCultures = sysCultures.Where(c => existingCultures.All(l =>
                        l.LCID != c.LCID && (!l.IsBaseLanguageInGroup || l.ParentLCID != c.LCID)))
                    .ToArray();
            }

            IEnumerable<CultureInfo> cultureInfos;
            // If any remaining culture has the symbol as its two-letter language name, all of them
            // are returned; for example "fr" gives fr, fr-FR, fr-CA and so on. Otherwise a symbol
            // with no match becomes a single GetCultureInfo(symbol), which skips the filtering
            // above, and GetCultureInfo throws CultureNotFoundException for an unknown name.
            if (cultureSymbol != null && !sysCultures.All(c => c.TwoLetterISOLanguageName != cultureSymbol))
            {
                cultureInfos = sysCultures.Where(c => c.TwoLetterISOLanguageName == cultureSymbol);
            }
            else
                cultureInfos = cultureSymbol == null ? sysCultures : new List<CultureInfo> { CultureInfo.GetCultureInfo(cultureSymbol) };

            return MapCulturesToLocaleInfos(cultureInfos);
        }

        private int GetCountryValue(CultureInfo culture)
        {
            // Maps each country pickup's ISOAlpha2 code to its value. The dictionary is rebuilt on
            // every call, and ToDictionary throws if two entries share a code.
            var countriesCollection = _entityDataService
                .GetEnumeration("SPSLocationPickupCountry").Values
                .ToDictionary(e => e.Extentions["ISOAlpha2"].ToString(), e => e.Value);
            try
            {
                // For example fr-CA gives "CA". Neutral or invariant cultures make RegionInfo
                // throw, and so does a code not present in the country pickups. All of these
                // return 0.
                var isoCode = new RegionInfo(culture.IetfLanguageTag).TwoLetterISORegionName;
                return countriesCollection.ContainsKey(isoCode) ? countriesCollection[isoCode] : 0;
            }
            catch
            {
                return 0;
            }
        }

        private IEnumerable<LocaleInfo> MapCulturesToLocaleInfos(IEnumerable<CultureInfo> cultureInfos)
        {
            // One timestamp is taken so every culture's date and time samples show the same
            // moment. The Select is deferred, so GetCountryValue runs each time the result is
            // enumerated.
            var currentDate = DateTime.Now;
            return cultureInfos.Select(c =>
                new LocaleInfo()
                {
                    LanguageTag = c.Name,
                    ShortDate = currentDate.ToString("d", c.DateTimeFormat),
                    LongDate = currentDate.ToString("D", c.DateTimeFormat),
                    ShortTime = currentDate.ToString("t", c.DateTimeFormat),
                    LongTime = currentDate.ToString("T", c.DateTimeFormat),
                    NumberPositive = ((double)123456789).ToString("N", c.NumberFormat),
                    NumberNegative = (-(double)123456789).ToString("N", c.NumberFormat),
                    CurrencyPositive = ((double)123456789).ToString("c", c.NumberFormat),
                    CurrencyNegative = (-(double)123456789).ToString("c", c.NumberFormat),

                    NativeName = c.NativeName[0].ToString().ToUpper() + c.NativeName.Substring(1),
                    AssociatedRegionCode = GetCountryValue(c)
                });
        }

        /// <summary>
        /// Virtual so a subclass can provide a different culture set to GetLocalesList.
        /// </summary>
        protected virtual CultureInfo[] GetAllCultures() =>
            CultureInfo.GetCultures(CultureTypes.AllCultures);

        public LocaleInfo GetLocaleInfo(string locale)
        {
            // GetCultureInfo throws for an unknown locale name. Unlike the list version, this uses
            // IetfLanguageTag as LanguageTag and always sets AssociatedRegionCode to 0.
            var culture = CultureInfo.GetCultureInfo(locale);
            var currentDate = DateTime.Now;
            return new LocaleInfo()
            {
                LanguageTag = culture.IetfLanguageTag,
                ShortDate = currentDate.ToString("d", culture.DateTimeFormat),
                LongDate = currentDate.ToString("D", culture.DateTimeFormat),
                ShortTime = currentDate.ToString("t", culture.DateTimeFormat),
                LongTime = currentDate.ToString("T", culture.DateTimeFormat),
                NumberPositive = ((double)123456789).ToString("N", culture.NumberFormat),
                NumberNegative = (-(double)123456789).ToString("N", culture.NumberFormat),
                CurrencyPositive = ((double)123456789).ToString("c", culture.NumberFormat),
                CurrencyNegative = (-(double)123456789).ToString("c", culture.NumberFormat),

                NativeName = culture.NativeName[0].ToString().ToUpper() + culture.NativeName.Substring(1),
                AssociatedRegionCode = 0
            };
        }

        public List<LanguageNode> GetLanguagesTree()
        {
            List<LanguageNode> languageNodes = new List<LanguageNode>();
            IEnumerable<LanguageInfo> languageInfos = _globalSettings.SupportedLanguages;
            // Groups supported languages by their parent culture's LCID. For example en-US and
            // en-GB share the parent "en".
            IEnumerable<IGrouping<int, LanguageInfo>> languageInfosByParentLcid =
                languageInfos.GroupBy(l => l.Culture.Parent.LCID);

            foreach (IGrouping<int, LanguageInfo> languageInfoArray in languageInfosByParentLcid)
            {
                LanguageInfo[] languageInfoListByParentLcid = languageInfoArray.ToArray();
                // A group with more than one language becomes a parent node named by the parent
                // culture's English name, with one child per language. Each child's Parent is the
                // parent LCID and its NodeId is its own LCID.
                if (languageInfoListByParentLcid.Length > 1)
                {
                    LanguageNode languageNode = new LanguageNode
                    {
                        Parent = null,
                        Name = languageInfoListByParentLcid[0].Culture.Parent.EnglishName,
                        NodeId = languageInfoListByParentLcid[0].Culture.Parent.LCID,
                        Children = new List<LanguageNode>()
                    };
                    foreach (LanguageInfo childLanguageInfo in languageInfoArray)
                    {
                        languageNode.Children.Add(
                            new LanguageNode
                            {
                                Parent = languageNode.NodeId,
                                Name = childLanguageInfo.Name,
                                NodeId = childLanguageInfo.Culture.LCID
                            }
                        );
                    }
                    languageNodes.Add(languageNode);
                }
                else
                {
                    // A language with no sibling becomes a top-level leaf that shows its own Name
                    // but takes the parent culture's LCID as its NodeId. For example a lone de-DE
                    // gets the LCID of "de".
                    languageNodes.Add(
                        new LanguageNode
                        {
                            Parent = null,
                            Name = languageInfoListByParentLcid[0].Name,
                            NodeId = languageInfoListByParentLcid[0].Culture.Parent.LCID
                        }
                    );
                }
            }
            return languageNodes;
        }

        public void LoadAllToCache()
        {
            // The upgradeable read lock lets only one thread check _isLoaded and load at a time,
            // while plain readers can still run until the write lock is taken.
            _lockSlim.EnterUpgradeableReadLock();
            try
            {
                if (_isLoaded)
                    return;

                _lockSlim.EnterWriteLock();
                try
                {
                    // The order matters: the black and white lists and the application names must
                    // be in place before the loaders that filter on them or map names from them.
                    LoadLocalizationGlobalConfig();
                    LoadItemsToApplicationsRelations();
                    LoadLocalizationString(_localizationItems);
                    LoadSchemaLocalizationItems(_localizationItems);
                    LoadPickups(_localizationItems);
                    LoadLocalizableData(_localizationItems);
                    // Loads system-data items into the same cache through the single-argument
                    // LoadSystemData overload.
                    LoadSystemData(_localizationItems);
                    _isLoaded = true;
                }
                finally
                {
                    _lockSlim.ExitWriteLock();
                }
            }
            finally
            {
                _lockSlim.ExitUpgradeableReadLock();
            }
        }

        public void ReloadCache()
        {
            _lockSlim.EnterWriteLock();
            try
            {
                // Clearing the cache and the flag under the write lock means LoadAllToCache, which
                // re-enters the lock recursively, performs a full load before any reader gets the
                // lock.
                _localizationItems.Clear();
                _isLoaded = false;
                LoadAllToCache();
            }
            finally
            {
                _lockSlim.ExitWriteLock();
            }
        }

        public LocalizationItem[] GetAllTranslations()
        {
            LoadAllToCache();
            var items = _localizationItems.Values;
            // Maps each localization-string type value to its display string from the pickup.
            // Types without an entry get a null TypeDisplayName.
            var typeToLocalizationTypeConvert = _entityDataService.GetEnumeration("PDRLocalizationStringTypePickup").Values
                .ToDictionary(t => t.Value, t => t.DisplayString);
            // The display names are written onto the cached item objects themselves, and the
            // returned array holds those same items.
            foreach (var item in items)
            {
                item.TypeDisplayName = typeToLocalizationTypeConvert.ContainsKey(item.Type)
                    ? typeToLocalizationTypeConvert[item.Type] : null;
            }
            return items.ToArray();
        }

        public LocalizationItem GetTranslationItemById(string id)
        {
            LoadAllToCache();
            // Returns null for an unknown id instead of throwing.
            return _localizationItems.ContainsKey(id) ? _localizationItems[id] : null;
        }

        public bool UpdateLocalizationItem(string id, LocalizationItemBase item)
        {
            LoadAllToCache();

            // Only ids that are already cached can be updated. An unknown id returns false and
            // nothing is written.
            if (!_localizationItems.ContainsKey(id))
                return false;

            var localizationItem = _localizationItems[id];
            // The normalized translations are stored on the cached item first, so the repository
            // call below persists the cached item with the new translations.
            localizationItem.Translations = LocalizationItem.NormalizeTranslations(item.Translations);

            switch (localizationItem.LocalizationItemType)
            {
                case LocalizationItemType.String:
                    UpdateLocalizationString(localizationItem as LocalizationItemString);
                    break;
                case LocalizationItemType.ClassDisplayName:
                    _schemaLocalizationRepository.UpdateClassDisplayName(localizationItem as LocalizationItemClassDisplayName);
                    break;
                case LocalizationItemType.AttributeDisplayName:
                case LocalizationItemType.EnumValueDisplayName:
                    _schemaLocalizationRepository.UpdateAttrDisplayName(localizationItem as LocalizationItemAttrDisplayName);
                    break;
                case LocalizationItemType.TypeDisplayName:
                    _schemaLocalizationRepository
                        .UpdateTypeDisplayName(localizationItem as LocalizationItemTypeDisplayName);
                    break;
                case LocalizationItemType.Pickup:
                    UpdatePickup(localizationItem as LocalizationItemPickup);
                    break;
                case LocalizationItemType.GenericData:
                case LocalizationItemType.SystemData:
                    UpdateGenericLocalizationData(localizationItem as LocalizationItemGenericData);
                    break;
                default:
                    // Any type without a branch above throws, and related widgets are then not
                    // processed.
                    throw new Exception($"Update for '{localizationItem.GetType()}' is not implemented");
            }
            // Whatever branch ran, the widgets linked to the item are refreshed after the save.
            // When WidgetIds is null or empty this does nothing.
            ProcessRelatedWidgetsOnUpdate(localizationItem.WidgetIds?.ToArray());
            return true;
        }

        private void UpdateLocalizationString(LocalizationItemString item)
        {
            // The string's own class and attribute names are static on LocalizationItemString,
            // unlike generic items, which carry them per instance.
            _dataLocalizationRepository.UpdateLocalization(LocalizationItemString.DataClassName,
                LocalizationItemString.DataAttributeName, item.RecordId, item.Translations, item.ObjectId, item.DataTypeName);

            // Sends a single update, keyed by RecordId and carrying FrontendKey and the current
            // Value, to the widget localization cache so lookups there see the change.
            var changesContainer = new Changes<LocalizationString>(true);
            changesContainer.ForUpdate.Add(new LocalizationString()
            {
                Key = item.RecordId,
                FrontendKey = item.FrontendKey,
                Value = item.Value
            });

            _widgetLocalization.UpdateCache(changesContainer);

            // An empty ObjectId means there is no template cache entry to remove.
            if (item.ObjectId != Guid.Empty)
            {
                _templateManager.RemoveCacheEntry(item.ObjectId);
            }
        }

        private void UpdatePickup(LocalizationItemPickup item)
        {
            _pickupLocalizationRepository.UpdatePickupData(item);
        }

        private void UpdateGenericLocalizationData(LocalizationItemGenericData item)
        {
            _dataLocalizationRepository.UpdateLocalization(item.DataClassName,
                item.DataAttributeName, item.RecordId, item.Translations, item.ObjectId, item.DataTypeName);

            // Editing a navigation item's text also clears the navigation service's cache.
            if (item.DataClassName == "PDRNavigationItemClassBase")
                _navigationService.ClearCache();
        }

        private void ProcessRelatedWidgetsOnUpdate(Guid[] relatedWidgets)
        {
            if (relatedWidgets == null || relatedWidgets.Length == 0)
                return;

            foreach (var widgetId in relatedWidgets)
            {
                // Writes a fresh GUID into the widget record's Tag column, so the stored tag is
                // different after every translation update.
                _dbProvider.Update("PDRContentWidgetClassBase", "Tag",
                    $"'{Guid.NewGuid()}' as Tag", $"[Expression-ObjectID]='{widgetId}'");

                // ClearWidgetEtags is optional and is only called when it is set. The widget cache
                // is cleared once for the whole batch after the loop.
                _widgetCommonService.ClearWidgetEtags?.Invoke(widgetId);
            }

            _widgetCommonService.ClearWidgetsCache(relatedWidgets);
        }
    }
}
