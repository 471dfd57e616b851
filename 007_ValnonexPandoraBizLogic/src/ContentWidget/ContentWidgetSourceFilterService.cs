/*
 * Works out the filter expression that applies to the current user for each data source of a
 * widget, and keeps the results in in-memory caches. GetOrAddFilter first loads the widget's set
 * of users with personalizations. Users in that set get a personalized filter set; everyone else
 * gets the shared base set. Each set is built from the widget's data model extension and stamped
 * with its build time. Before a cached set is used, its stamp is compared with clear times kept
 * per widget and under one global key in a dictionary from the cache provider; if a newer clear
 * time exists, the widget's entries are dropped and rebuilt. ClearFiltersCache writes those times
 * and removes entries under a write lock, while lookups run under read locks of the same static
 * lock.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Valnonex.Common;
using Valnonex.Common.Collections;
using Valnonex.Common.Dictionaries;
using Valnonex.Common.Extensions;
using Valnonex.Common.Json;
using Valnonex.Pandora.BizLogic.ContentWidget.Cache;
using Valnonex.Pandora.Contracts;
using Valnonex.Pandora.Contracts.ContentWidget;
using Valnonex.Pandora.Contracts.ContentWidget.Layout;
using Valnonex.Pandora.Contracts.CustomFilterExpression;
using Valnonex.Pandora.Persistence.Contracts;

namespace Valnonex.Pandora.BizLogic.ContentWidget
{
    public class ContentWidgetSourceFilterService : IContentWidgetSourceFilterService
    {
        private readonly IPandoraUserProfile systemUser;
        private readonly IContentWidgetTemplateService templateService;
        private readonly ICustomFilterExpressionService customFilterExpressionService;
        private readonly IContentWidgetRepository widgetRepository;

        /// <summary>
        /// Latest clear time per widget id, plus one entry under _cacheGlobalCleanTimeKey for
        /// whole-cache clears. WasWidgetChanged treats any cached filter set stamped at or before
        /// the matching time as stale.
        /// </summary>
        private readonly CacheObservableDictionary<Guid, DateTimeReference>
            _widgetCacheCleanupTime;

        /// <summary>
        /// Static, so every instance of the service shares it. It is created with recursion support
        /// because GetOrAddFilter nests a cache clear (write scope) and a reload (read scope)
        /// inside an upgradeable read scope.
        /// </summary>
        private static readonly ReaderWriterLockSlim Locker = new ReaderWriterLockSlim(LockRecursionPolicy.SupportsRecursion);

        /// <summary>
        /// Key under which a whole-cache clear time is stored in _widgetCacheCleanupTime, alongside
        /// the per-widget entries.
        /// </summary>
        private readonly Guid _cacheGlobalCleanTimeKey;
        private readonly ILog _logger;
        /// <summary>
        /// Personalized filter sets, keyed by "{widgetId}_{userId}" as built by GetWidgetUserKey.
        /// </summary>
        private readonly ConcurrentDictionary<string, Lazy<FiltersCacheItem>> _personalizedSourceFilters;
        /// <summary>
        /// Base or customized filter sets, shared by all users without a personalization and keyed
        /// by widget id.
        /// </summary>
        private readonly ConcurrentDictionary<Guid, Lazy<FiltersCacheItem>> _baseSourceFilters;
        /// <summary>
        /// Per widget, the ids of users that have a personalization; this decides which of the two
        /// caches above a lookup reads.
        /// </summary>
        private readonly ConcurrentDictionary<Guid, Lazy<HashSet<Guid>>> _usersWithWidgetPersonalizations;

        public ContentWidgetSourceFilterService(IPandoraUserProfile userProfile,
            IContentWidgetTemplateService templateService,
            ICustomFilterExpressionService customFilterExpressionService,
            IContentWidgetRepository widgetRepository, ICacheProvider cacheProvider)
        {
            this.systemUser = userProfile;
            this.templateService = templateService;
            this.customFilterExpressionService = customFilterExpressionService;
            this.widgetRepository = widgetRepository;
            this._widgetCacheCleanupTime = cacheProvider.CreateDictionary<Guid, DateTimeReference>("ContentWidgetSourceFilterService_WidgetsCacheCleanupTime");
            this._cacheGlobalCleanTimeKey = Guid.Parse("d49e2dd6-ec6e-4502-b5c9-5ded0aca7fb4");
            _logger = LogFactory.GetLogger();
            _personalizedSourceFilters = new ConcurrentDictionary<string, Lazy<FiltersCacheItem>>();
            _baseSourceFilters = new ConcurrentDictionary<Guid, Lazy<FiltersCacheItem>>();
            _usersWithWidgetPersonalizations = new ConcurrentDictionary<Guid, Lazy<HashSet<Guid>>>();
        }

        /// <summary>
        /// Mutable wrapper marked serializable, so that a DateTime can be stored as a value in the
        /// dictionary created by the cache provider.
        /// </summary>
        [Serializable]
        public class DateTimeReference
        {
            public DateTimeReference(DateTime value) => Value = value;

            public DateTime Value { get; set; }
        }
        
        /// <summary>
        /// Filter expressions of one widget keyed by source id, together with the UTC time the set
        /// was built; clear times are compared against that time.
        /// </summary>
        private class FiltersCacheItem
        {
            public readonly Dictionary<Guid, string> FiltersDictionary;
            public readonly DateTime WidgetCachingTime;

            public FiltersCacheItem(Dictionary<Guid, string> filtersDictionary, DateTime widgetCachingTime)
            {
                FiltersDictionary = filtersDictionary;
                WidgetCachingTime = widgetCachingTime;
            }
        }


        /// <summary>
        /// Returns the filter expression for one source of the widget as the current user sees it.
        /// The stamp check below tells whether the set was built during this call. Only a set that
        /// came from cache is checked against the recorded clear times and, if stale, cleared and
        /// rebuilt once.
        /// </summary>
        public string GetOrAddFilter(WidgetCacheItem widgetItem, Guid sourceId)
        {
            _logger.Debug($"Getting widget '{widgetItem.Id}'({widgetItem.Name}) filters for source '{sourceId}' and user '{systemUser.UserId}'");

            DateTime cachingStartTime = DateTime.UtcNow;
            FiltersCacheItem filtersCacheItem = GetFiltersCacheItem(widgetItem, sourceId);
            // True when the set's stamp is not earlier than cachingStartTime, meaning it was
            // loaded fresh during this call, so no staleness check is needed.
            bool cacheExpired = filtersCacheItem.WidgetCachingTime >= cachingStartTime; 
            if (cacheExpired)
            {
                _logger.Debug($"Widget '{widgetItem.Id}'({widgetItem.Name}), source '{sourceId}' and user '{systemUser.UserId}' has been taken from DB");
            }
            else
            {
                _logger.Debug($"Widget '{widgetItem.Id}'({widgetItem.Name}), source '{sourceId}' and user '{systemUser.UserId}' has been taken from cache");

                if (WasWidgetChanged(widgetItem.Id, filtersCacheItem.WidgetCachingTime,
                    out DateTime? newChangeDate))
                {
                    // Inside this scope the clear takes the write lock and the reload takes a read
                    // lock; the recursive lock permits both.
                    using (Locker.UpgradeableRead())
                    {
                        _logger.Info($"Widget '{widgetItem.Id}'({widgetItem.Name}), source '{sourceId}' and user '{systemUser.UserId}'. Widget was changed and will be recached from DB");

                        ClearFiltersCache(widgetItem.Id, newChangeDate);
                        filtersCacheItem = GetFiltersCacheItem(widgetItem, sourceId);
                    }
                }
            }

            // The indexer throws KeyNotFoundException when sourceId is not one of the widget's
            // sources, including when the widget has no sources at all.
            string result = filtersCacheItem.FiltersDictionary[sourceId];
            _logger.Debug($"Widget '{widgetItem.Id}'({widgetItem.Name}), source '{sourceId}' and user '{systemUser.UserId}'. Returning filter: '{result}'. Cache time: {filtersCacheItem.WidgetCachingTime}");
            return result;
        }

        /// <summary>
        /// Compares a cached set's build time with the widget's clear time and the global clear
        /// time; a missing entry counts as DateTime.MinValue. Returns true if either clear time is
        /// later than the build time. Example: built 10:00, widget cleared 10:05, global 10:10
        /// gives true with newChangeDate 10:10. Built 10:00, global 10:10 and no widget entry gives
        /// true with newChangeDate null.
        /// </summary>
        private bool WasWidgetChanged(Guid widgetId, DateTime widgetCacheTime, out DateTime? newChangeDate)
        {
            newChangeDate = null;
            bool isWidgetInClearCache = _widgetCacheCleanupTime.TryGetValue(widgetId, out DateTimeReference widgetCacheCleanupTime);
            bool isInGlobalClearCache = _widgetCacheCleanupTime.TryGetValue(_cacheGlobalCleanTimeKey, out DateTimeReference globalCacheCleanupDate);
            _logger.Debug($"Widget '{widgetId}' clean up time in distr cache: {widgetCacheCleanupTime?.Value}, cache global clean time in distr cache: {globalCacheCleanupDate?.Value}, widget cache time: {widgetCacheTime}");
            if (!isWidgetInClearCache && !isInGlobalClearCache)
            {
                return false;
            }

            var widgetCleanupTime = widgetCacheCleanupTime?.Value ?? DateTime.MinValue;
            var globalCleanupTime = globalCacheCleanupDate?.Value ?? DateTime.MinValue;
            if (widgetCleanupTime <= widgetCacheTime && globalCleanupTime <= widgetCacheTime)
            {
                return false;
            }

            // newChangeDate is set only when a widget entry exists and the global time is newer.
            // Otherwise it stays null, and ClearFiltersCache then drops the entries without
            // recording a widget clear time: lifted comparisons with a null DateTime? are false,
            // and SetWidgetCacheCleanupTime ignores null.
            if (isWidgetInClearCache && globalCleanupTime > widgetCleanupTime)
            {
                newChangeDate = globalCleanupTime;
            }

            _logger.Info($"Widget '{widgetId}' was changed. Widget current cache time is '{widgetCacheTime}', widget cache clean time is '{widgetCleanupTime}', cache global clean time is '{globalCleanupTime}'.");
            return true;
        }

        /// <summary>
        /// Chooses the personalized or base set for the current user and loads on first use. The
        /// widget's personalization user set is loaded first, then the matching filter set.
        /// </summary>
        private FiltersCacheItem GetFiltersCacheItem(WidgetCacheItem widgetItem, Guid sourceId)
        {
            FiltersCacheItem result;
            using (Locker.Read())
            {
                var userId = systemUser.UserId;
                // Lazy keeps one loaded value per key, even when GetOrAdd races and runs its
                // factory on several threads; a load that throws is not kept and is retried later.
                var widgetWithPersonalizations = _usersWithWidgetPersonalizations
                    .GetOrAdd(widgetItem.Id, id => new Lazy<HashSet<Guid>>(() => GetPersonalizationUsers(id), LazyThreadSafetyMode.PublicationOnly))
                    .Value;

                if (widgetWithPersonalizations.Contains(userId))
                {
                    result =  _personalizedSourceFilters
                        .GetOrAdd(GetWidgetUserKey(widgetItem.Id), _ => new Lazy<FiltersCacheItem>(() => GetUserSourceFilters(widgetItem), LazyThreadSafetyMode.PublicationOnly))
                        .Value;
                    _logger.Debug($"Personalization exists for widget '{widgetItem.Id}'({widgetItem.Name}), source '{sourceId}' and user '{userId}'.");
                }
                else
                {
                    var baseFilters = _baseSourceFilters
                        .GetOrAdd(widgetItem.Id, _ => new Lazy<FiltersCacheItem>(() => GetSourceFilters(widgetItem), LazyThreadSafetyMode.PublicationOnly)).Value;
                    _logger.Debug($"No personalization exists for widget '{widgetItem.Id}'({widgetItem.Name}), source '{sourceId}' and user '{userId}'. Returning base(or customized) version.");
                    result = baseFilters;
                }
            }

            return result;
        }

        /// <summary>
        /// Key for _personalizedSourceFilters; for example, widget A and user B give "A_B".
        /// </summary>
        private static string GetWidgetUserKey(Guid widgetId, Guid userId) => $"{widgetId}_{userId}";
        private string GetWidgetUserKey(Guid widgetId) => GetWidgetUserKey(widgetId, systemUser.UserId);

        /// <summary>
        /// Passing null clears every cached set and records the clear time under the global key;
        /// passing a widget id clears only that widget.
        /// </summary>
        public void ClearFiltersCache(Guid? widgetId) => ClearFiltersCache(widgetId, DateTime.UtcNow);

        /// <summary>
        /// Holds the write lock for the whole clear, so no lookup reads a half-cleared widget. A
        /// null clearTime makes both time checks below false, so entries are always removed and no
        /// time is recorded.
        /// </summary>
        private void ClearFiltersCache(Guid? widgetId, DateTime? clearTime)
        {
            _logger.Info($"Clearing filters cache for widget '{widgetId}'");
            using (Locker.Write())
            {
                if (!widgetId.HasValue)
                {
                    ClearCache();
                    SetWidgetCacheCleanupTime(_cacheGlobalCleanTimeKey, clearTime);
                    return;
                }

                Guid widget = widgetId.Value;
                // An equal or later clear time is already recorded for this widget, so its entries
                // were already dropped at or after this point.
                if (_widgetCacheCleanupTime.TryGetValue(widget, out var existingWidgetClearTime) && existingWidgetClearTime.Value >= clearTime)
                {
                    _logger.Info($"Clearing filters cache for widget '{widgetId}'. Cleanup time in cache('{existingWidgetClearTime.Value}') is equal/more than provided clear time ('{clearTime}'), skipping cleanup process. ");
                    return;
                }

                // An entry built after the clear time already reflects the change, so it is kept;
                // a Lazy not yet created is not forced here. Personalised entries built at or
                // before the clear time are still dropped.
                if (_baseSourceFilters.TryGetValue(widget, out var baseSourceFilter) && baseSourceFilter.IsValueCreated && baseSourceFilter.Value.WidgetCachingTime > clearTime)
                {
                    if (_usersWithWidgetPersonalizations.TryGetValue(widget, out var personalizedUsers) && personalizedUsers.IsValueCreated)
                    {
                        foreach (Guid personalizedUser in personalizedUsers.Value)
                        {
                            string personalizedKey = GetWidgetUserKey(widget, personalizedUser);
                            if (_personalizedSourceFilters.TryGetValue(personalizedKey, out var personalizedFilter) && personalizedFilter.IsValueCreated && personalizedFilter.Value.WidgetCachingTime <= clearTime)
                            {
                                _personalizedSourceFilters.TryRemove(personalizedKey, out _);
                            }
                        }
                    }
                    _logger.Info($"Clearing filters cache for widget '{widgetId}'. Widget cache time is newer('{baseSourceFilter.Value.WidgetCachingTime}') than provided clear time('{clearTime}'), skipping cleanup process. ");
                    return;
                }

                // Reading users.Value loads the personalization user set if it was not created
                // yet, so every personalized key of the widget can be removed.
                if (_usersWithWidgetPersonalizations.TryRemove(widget, out var users))
                {
                    foreach (Guid user in users.Value)
                    {
                        _personalizedSourceFilters.TryRemove(GetWidgetUserKey(widget, user), out _);
                    }
                }

                // The next lookup rebuilds the base set. The recorded time makes later calls with
                // the same or an earlier time return at the check above.
                _baseSourceFilters.TryRemove(widget, out _);
                SetWidgetCacheCleanupTime(widget, clearTime);
            }
        }

        private void SetWidgetCacheCleanupTime(Guid widgetIdKey, DateTime? clearTime)
        {
            // A null time is never stored, and existing entries stay unchanged.
            if (clearTime == null) { return;}
            var widgetKeyName = widgetIdKey == _cacheGlobalCleanTimeKey ? "GlobalCacheClean" : widgetIdKey.ToString();
            _logger.Info($"Setting new widget cache cleanup time. Widget '{widgetKeyName}', time '{clearTime.Value}'");
            // Overwrites any earlier entry, so the entry holds the last value written.
            _widgetCacheCleanupTime.AddOrUpdate(widgetIdKey, new DateTimeReference(clearTime.Value), (_, _) => new DateTimeReference(clearTime.Value));
        }

        /// <summary>
        /// Builds the current user's set: the widget is converted and personalized by the template
        /// service, then each source's expression is resolved. Dictionary.Add throws if two sources
        /// share an id. The stamp is taken after loading, so it is not earlier than the start time
        /// recorded in GetOrAddFilter.
        /// </summary>
        private FiltersCacheItem GetUserSourceFilters(WidgetCacheItem widgetItem)
        {
            _logger.Debug($"Getting personalized source filters from DB for widget '{widgetItem.Id}'({widgetItem.Name}) and user '{systemUser.UserId}'");
            Dictionary<Guid, string> filtersDictionary = new Dictionary<Guid, string>();
            ContentWidgetBase widget = Personalize(widgetItem);
            IEnumerable<DataModelSource> sources = GetSources(widget);

            if (sources != null)
            {
                foreach (var source in sources)
                {
                    var filter = GetFilterExpression(source);
                    filtersDictionary.Add(source.Id, filter);
                }
            }

            return new FiltersCacheItem(filtersDictionary, DateTime.UtcNow);
        }

        /// <summary>
        /// Works like GetUserSourceFilters but applies the customization instead of a
        /// personalization, so the set is shared by all users without one.
        /// </summary>
        private FiltersCacheItem GetSourceFilters(WidgetCacheItem widgetItem)
        {
            _logger.Debug($"Getting base(or customized) source filter from DB for widget '{widgetItem.Id}'({widgetItem.Name})");
            Dictionary<Guid, string> filtersDictionary = new Dictionary<Guid, string>();
            ContentWidgetBase widget = Customize(widgetItem);
            IEnumerable<DataModelSource> sources = GetSources(widget);

            if (sources != null)
            {
                foreach (var source in sources)
                {
                    var filter = GetFilterExpression(source);
                    filtersDictionary.Add(source.Id, filter);
                }
            }

            return new FiltersCacheItem(filtersDictionary, DateTime.UtcNow);
        }

        private HashSet<Guid> GetPersonalizationUsers(Guid widgetId)
        {
            _logger.Debug($"Getting list of users with personalizations from DB for widget '{widgetId}'");
            // Duplicate user ids collapse into one entry in the set.
            return widgetRepository.GetUsersWithPersonalizations(widgetId).ToHashSet();
        }

        private ContentWidgetBase Personalize(WidgetCacheItem widgetItem)
        {
            ContentWidgetBase widget = widgetItem.ToContentWidgetBase();
            templateService.PersonalizeDataModelOnly(widget);
            return widget;
        }

        private ContentWidgetBase Customize(WidgetCacheItem widgetItem)
        {
            ContentWidgetBase widget = widgetItem.ToContentWidgetBase();
            templateService.CustomizeDataModelOnly(widget);
            return widget;
        }

        /// <summary>
        /// Returns the expression and data query id of one source. An unknown sourceId gives a
        /// filter of null with Guid.Empty.
        /// </summary>
        public SourceFilter GetFilterTemplateDetails(ContentWidgetBase contentWidgetBase, Guid sourceId)
        {
            IEnumerable<DataModelSource> sources = GetSources(contentWidgetBase);
            DataModelSource dataModelSource = sources?.FirstOrDefault(s => s.Id == sourceId);

            return new SourceFilter(GetFilterExpression(dataModelSource), dataModelSource?.DataQueryId ?? Guid.Empty);
        }

        /// <summary>
        /// The source's FilterExpression is first tried as the id of a stored custom filter. If one
        /// is found, its expression is returned; otherwise the stored string itself is returned.
        /// </summary>
        private string GetFilterExpression(DataModelSource source)
        {
            if (source == null)
                return null;
            return customFilterExpressionService.TryGetCustomFilterEntityById(source.FilterExpression,
                out CustomFilterExpressionEntity entity)
                ? entity.FilterExpression
                : source.FilterExpression;
        }

        /// <summary>
        /// A missing template or missing extension JSON gives an empty DataModelExtension. The
        /// result is null when there is no Sources list, and null sources are skipped.
        /// </summary>
        private static IEnumerable<DataModelSource> GetSources(ContentWidgetBase widget)
        {            
            var dataModelExtension = widget.Template?.DataModelExtensions?.FromJson<DataModelExtension>() ??
                                      new DataModelExtension();
            return dataModelExtension.Sources?.Where(x => x != null);
        }

        /// <summary>
        /// Skips the three Clear calls when nothing is cached.
        /// </summary>
        private void ClearCache()
        {
            if (_baseSourceFilters.IsEmpty && _personalizedSourceFilters.IsEmpty && _usersWithWidgetPersonalizations.IsEmpty)
            {
                return;
            }

            _usersWithWidgetPersonalizations.Clear();
            _personalizedSourceFilters.Clear();
            _baseSourceFilters.Clear();
        }
    }
}
