/*
 * Manages widget instances placed on navigation pages. It keeps a shared dictionary of every
 * instance, filled from the repository at construction and refilled by ResetCache, Copy and Move,
 * and writes Add, Update and Delete to the repository before touching that dictionary. Page reads
 * filter by audience, apply each user's customization JSON and edit flag to shallow copies, then
 * fill in localized titles and strings. Update, Delete and Move first pass the owner, admin or
 * editor check in CanBeModified. Delete also removes the instance from users' stored dashboard
 * preferences.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Valnonex.Common;
using Valnonex.Common.Collections;
using Valnonex.Contracts.Common.Security;
using Valnonex.Pandora.BizLogic.Audience;
using Valnonex.Pandora.Contracts;
using Valnonex.Pandora.Contracts.ContentWidget.Widget;
using Valnonex.Pandora.Contracts.Internationalization;
using Valnonex.Pandora.Contracts.UserStorage;
using Valnonex.Pandora.Persistence.Contracts;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Valnonex.Pandora.BizLogic.ContentWidget
{
    public class WidgetInstanceService : IWidgetInstanceService
    {
        /// <summary>
        /// Keyed by instance id. GetByNavigationId scans every entry, so this must hold all
        /// instances, not only recently used ones.
        /// </summary>
        private readonly IDictionary<Guid, WidgetInstanceInfo> _allWidgetInstancesCache;
        /// <summary>
        /// Holds a single entry under a fixed key: Title translations for all instances, keyed by
        /// instance id. It is built lazily in Localize and emptied by ReloadCache.
        /// </summary>
        private readonly ICollectionCache<string, Dictionary<Guid, LocalizationDataAttribute[]>> _localizationCache;
        private readonly IWidgetService _widgetService;
        private readonly IWidgetInstanceRepository _widgetInstanceRepository;
        private readonly IAudienceRepository _audienceRepository;
        private readonly IAudienceManager _audienceManager;
        private readonly IPandoraUserProfile _userProfile;
        private readonly IUserStorageService _userStorageService;
        private readonly IDataLocalizationRepository _dataLocalizationRepository;
        private readonly IWidgetLocalization _widgetLocalization;

        /// <summary>
        /// Only ReloadCache takes this lock, so two reloads cannot interleave their Clear and Add
        /// steps. Other members read and write the caches without it.
        /// </summary>
        private readonly object _resetCacheLocker = new object();

        public WidgetInstanceService(
            ICacheProvider cacheProvider,
            IWidgetService widgetService,
            IWidgetInstanceRepository widgetInstanceRepository,
            IAudienceManager audienceManager,
            IAudienceRepository audienceRepository,
            IPandoraUserProfile userProfile,
            IUserStorageService userStorageService,
            IDataLocalizationRepository dataLocalizationRepository,
            IWidgetLocalization widgetLocalization)
        {
            _widgetService = widgetService;
            _widgetInstanceRepository = widgetInstanceRepository;
            _audienceRepository = audienceRepository;
            _audienceManager = audienceManager;
            _userProfile = userProfile;
            _userStorageService = userStorageService;
            _dataLocalizationRepository = dataLocalizationRepository;
            _widgetLocalization = widgetLocalization;
            _allWidgetInstancesCache = cacheProvider.CreateDictionary<Guid, WidgetInstanceInfo>("AllWidgetInstances");
            _localizationCache = cacheProvider.Create<string, Dictionary<Guid, LocalizationDataAttribute[]>>("WidgetInstanceTitleLocalization");

            // Filling the cache here lets Get, GetByNavigationId and CanBeModified answer from the
            // first call on.
            ReloadCache();
        }

        public WidgetInstanceInfo[] GetByNavigationId(Guid navigationId, bool skipAudienceCheck = false)
        {
            // The audience check only runs when skipAudienceCheck is false, so
            // DeleteByNavigationId sees every widget on the page, not just the ones this user may
            // view. Each request works on copies, so the per-user edit flag and titles stay out of
            // the shared cache.
            var widgetInstances = _allWidgetInstancesCache
                .Where(w => w.Value.NavigationItem == navigationId && w.Value.Id != null && (skipAudienceCheck || _audienceManager.CheckAudience(w.Value.Id.Value)))
                .Select(wi => CustomizeWidgetInstanceInfo(ContentWidgetCommonService.ShallowCopy(wi.Value)))
                .ToArray();

            // The edit flag is only recomputed in the new look and for instances that have an
            // owner; otherwise IsEditable keeps the value copied from the cache. Unlike
            // CanBeModified, admin and development mode play no part here.
            foreach (WidgetInstanceInfo widget in widgetInstances)
            {
                if (widget.Id != null && _userProfile.IsNewLook() && widget.Owner != null)
                {
                    if (widget.Owner == _userProfile.UserId)
                    {
                        widget.IsEditable = true;
                        continue;
                    }

                    // Looked up per instance that the user does not own. An empty editors list
                    // gives false, even before the audience check.
                    Guid[] editors = _widgetInstanceRepository.GetEditors(widget.Id.Value);
                    AudienceInfo audienceInfo = _audienceManager.GetAudienceInfo(editors);
                    widget.IsEditable = editors.Length != 0 && _audienceManager.CheckAudience(_userProfile, audienceInfo, true);
                }
            }

            // Runs after customization and the edit flag, on the same copies, so a translated
            // title replaces the copied Title only in this result.
            Localize(widgetInstances);

            return widgetInstances;
        }

        public WidgetInstanceInfo Get(Guid id)
        {
            // Unknown ids give null, which CanBeModified turns into "cannot modify".
            return _allWidgetInstancesCache.TryGetValue(id, out var widgetInstance) ? widgetInstance : null;
        }

        public Guid Add(WidgetInstanceAddInfo info)
        {
            // Callers pass the manifest object id in Widget. The repository receives the resolved
            // WidgetId, while the cached entry keeps the manifest id, as Update does.
            var manifestId = info.Widget;
            info.Widget = GetWidgetIdByObjectId(manifestId);
            // Null in development mode, so such instances have no owner.
            info.Owner = GetOwner();
            var id = _widgetInstanceRepository.Add(info);

            // A width or height below 1, for example 0, becomes 2. This happens after the
            // repository insert, so only the cached entry sees the default.
            if (info.Width < 1)
            {
                info.Width = 2;
            }

            if (info.Height < 1)
            {
                info.Height = 2;
            }
            _allWidgetInstancesCache.Add(id, new WidgetInstanceInfo
            {
                Id = id,
                Title = info.Title,
                TitleEn = info.TitleEn,
                Priority = info.Priority,
                Configuration = info.Configuration,
                Owner = GetOwner(),
                Widget = manifestId,
                NavigationItem = info.NavigationItem,
                Hidden = info.Hidden,
                Width = info.Width,
                Height = info.Height
            });

            var ids = new[] {id};
            // The audience is only rewritten when a record already exists for the new id.
            // Development mode opens it to everyone; otherwise it is restricted to the creating
            // user under strict admin control.
            if (_audienceRepository.GetAudience(ids).TryGetValue(id, out var audience))
            {
                if (_userProfile.IsDevelopmentMode)
                {
                    audience.StrictAdminControl = false;
                    audience.Unrestricted = true;
                }
                else
                {
                    audience.StrictAdminControl = true;
                    audience.Unrestricted = false;
                    audience.Users = new[] {_userProfile.UserId};
                }
                _audienceRepository.UpdateAudience(new UpdateAudienceInfo
                {
                    Audience = audience,
                    ObjectIds = ids
                });
            }

            // Localization is optional on add; without it, no strings are created.
            if (info.FullLocalization != null)
            {
                SetLocalization(id, info.FullLocalization);
            }

            return id;
        }

        public LocalizationStringFull[] GetLocalization(Guid widgetInstanceId) => 
            _widgetLocalization.LoadLocal(widgetInstanceId);

        /// <summary>
        /// Syncs by key. Previous keys missing from the new set are deleted globally, shared keys
        /// are updated, and new keys are created for this instance. Example: previous {a, b} and
        /// new {b, c} deletes a, updates b and creates c.
        /// </summary>
        private void SetLocalization(Guid widgetInstanceId, LocalizationStringFull[] localization)
        {
            var prevLocalization = GetLocalization(widgetInstanceId);

            foreach (var localizationString in prevLocalization.Where(e => !Array.Exists(localization, l => l.Key == e.Key)))
            {
                _widgetLocalization.DeleteGlobal(localizationString.Key);
            }

            foreach (var localizationString in localization)
            {
                // Each incoming string is bound to this instance, whatever ObjectId it arrived
                // with.
                localizationString.ObjectId = widgetInstanceId;

                if (Array.Exists(prevLocalization, l => l.Key == localizationString.Key))
                {
                    _widgetLocalization.UpdateString(localizationString);
                }
                else
                {
                    _widgetLocalization.CreateLocalizationString(localizationString, null, widgetInstanceId);
                }
            }
        }

        private void Localize(WidgetInstanceInfo[] instances)
        {
            // The thread culture picks translations, and its parent culture is the fallback, as
            // fr-CA falls back to fr.
            var culture = Thread.CurrentThread.CurrentCulture;

            // Title translations for all instances are loaded once and reused until ReloadCache
            // clears them. A null result is handled per instance below.
            var dataLocalization = _localizationCache.AddOrGetExisting(
                "WidgetInstanceTitleLocalizationKey", 
                () => _dataLocalizationRepository.GetLocalization(
                              "PDRWidgetInstanceClass",
                              new[] { "Title" })
                        );

            foreach (var widgetInstance in instances)
            {
                // TitleEn falls back to the untranslated Title, so it is filled before Title may
                // be replaced further down.
                if (string.IsNullOrEmpty(widgetInstance.TitleEn))
                {
                    widgetInstance.TitleEn = widgetInstance.Title;
                }

                if (!widgetInstance.Id.HasValue) continue;

                var widgetInstanceId = widgetInstance.Id.Value;

                // One store call per instance, for strings in the current LCID.
                var localization = _widgetLocalization.LoadLocal(widgetInstanceId, culture.LCID);
                if (localization.Length > 0)
                {
                    // Each frontend key gets the exact-culture translation if present, then the
                    // parent-culture one, else the string's default Value. ToDictionary throws if
                    // two strings share a FrontendKey.
                    widgetInstance.Localization = localization.ToDictionary(
                        l => l.FrontendKey,
                        l => l.Translations.OrderByDescending(t => t.Lcid == culture.LCID).ThenByDescending(t => t.Lcid == culture.Parent.LCID).FirstOrDefault(t => t.Lcid == culture.LCID || t.Lcid == culture.Parent.LCID)?.Value ?? l.Value
                    );
                }

                // Instances without Title data keep their own Title.
                if (dataLocalization == null || !dataLocalization.TryGetValue(widgetInstanceId, out var dataAttributes)) continue;

                // The attribute name is matched without regard to case.
                var attributeData = Array.Find(dataAttributes, loc => loc.AttributeName.Equals("Title", StringComparison.InvariantCultureIgnoreCase));
                var localizationStringValues = attributeData?.Translations.ToList();

                if (localizationStringValues == null) continue;

                // The exact culture wins over the parent. If neither has a non-null value, Title
                // stays as it is.
                var stringValue = 
                    localizationStringValues.Find(l => l.Lcid == culture.LCID)
                    ?? localizationStringValues.Find(l => l.Lcid == culture.Parent.LCID);

                if (stringValue?.Value != null) 
                    widgetInstance.Title = stringValue.Value;
            }
        }

        /// <summary>
        /// Mutates and returns the given copy. A blank string or JSON that is not an object leaves
        /// it unchanged. Example: {"width":4,"hidden":true} sets Width to 4 and Hidden to true, and
        /// Priority and Height keep their values.
        /// </summary>
        private static WidgetInstanceInfo CustomizeWidgetInstanceInfo(WidgetInstanceInfo widgetInstanceInfo)
        {
            JObject jCustomization;
            if (string.IsNullOrWhiteSpace(widgetInstanceInfo.Customization)
                || (jCustomization = JsonConvert.DeserializeObject(widgetInstanceInfo.Customization) as JObject) == null)
                return widgetInstanceInfo; //no personalization found
            
            widgetInstanceInfo.Priority = GetIntegerPersonalizationProperty(jCustomization, "priority", widgetInstanceInfo.Priority);
            widgetInstanceInfo.Width = GetIntegerPersonalizationProperty(jCustomization, "width", widgetInstanceInfo.Width);
            widgetInstanceInfo.Height = GetIntegerPersonalizationProperty(jCustomization, "height", widgetInstanceInfo.Height);
            widgetInstanceInfo.Hidden = GetBooleanPersonalizationProperty(jCustomization, "hidden", widgetInstanceInfo.Hidden);
            return widgetInstanceInfo;
        }

        private static int GetIntegerPersonalizationProperty(JObject jCustomization, string propertyName, int defaultValue)
        {
            // A missing property keeps the current value, which is also passed to ConvertHelper as
            // the fallback.
            return jCustomization.TryGetValue(propertyName, out var findResult)
                ? ConvertHelper.ParseInt(findResult, defaultValue)
                : defaultValue;
        }

        private static bool GetBooleanPersonalizationProperty(JObject jCustomization, string propertyName, bool defaultValue)
        {
            return jCustomization.TryGetValue(propertyName, out var findResult)
                ? ConvertHelper.ParseBool(findResult, defaultValue)
                : defaultValue;
        }

        /// <summary>
        /// Finds the widget whose Id equals the manifest object id and returns its WidgetId. A
        /// missing widget or an empty WidgetId raises a user-facing error.
        /// </summary>
        private Guid GetWidgetIdByObjectId(Guid objectId)
        {
            var widgetId = _widgetService.Get()
                .FirstOrDefault(w => w.Id == objectId)?.WidgetId;

            if (widgetId == null || widgetId == Guid.Empty)
            {
                throw new PandoraException(isUserFriendlyMessage: true, "NoWidget", "Widget '{0}' not found", objectId);
            }

            return widgetId.Value;
        }

        public void Update(Guid id, WidgetInstanceUpdateInfo info)
        {
            // The permission check runs first, so an unauthorized caller changes nothing.
            EnsureCanEdit(id);
            var manifestId = info.Widget;
            if (manifestId != null)
            {
                info.Widget = GetWidgetIdByObjectId(manifestId.Value);
            }
            // Nulls in the update info mean "leave unchanged". The cached entry is patched field
            // by field below to match.
            _widgetInstanceRepository.Update(id, info);
            if (_allWidgetInstancesCache.TryGetValue(id, out var widgetInstance))
            {
                if (info.Hidden != null)
                {
                    widgetInstance.Hidden = info.Hidden.Value;
                }
                if (info.Configuration != null)
                {
                    widgetInstance.Configuration = info.Configuration;
                }
                if (info.Title != null)
                {
                    widgetInstance.Title = info.Title;
                }
                if (info.Priority != null)
                {
                    widgetInstance.Priority = info.Priority.Value;
                }
                if (info.Width != null)
                {
                    widgetInstance.Width = info.Width.Value;
                }
                if (info.Height != null)
                {
                    widgetInstance.Height = info.Height.Value;
                }
                if (manifestId != null)
                {
                    widgetInstance.Widget = manifestId.Value;
                }

                // Localization is only synced when the cached entry exists.
                if (info.FullLocalization != null)
                {
                    SetLocalization(id, info.FullLocalization);
                }
            }
            else
            {
                // By this point the repository update has already run.
                throw new PandoraException(isUserFriendlyMessage: true, "UpdateConfiguration", "Configuration not updated. Widget instance '{0}' not found", id);
            }
        }

        public void Delete(Guid id)
        {
            EnsureCanEdit(id);
            ExplicitDelete(id);
        }

        /// <summary>
        /// Has no permission check. Delete calls it after EnsureCanEdit, and DeleteByNavigationId
        /// calls it for each instance on a page.
        /// </summary>
        private void ExplicitDelete(Guid id)
        {
            _widgetInstanceRepository.Delete(id);
            _allWidgetInstancesCache.Remove(id);
            DeleteWidgetInstanceFromPersonalization(id);
        }

        public void ResetCache()
        {
            ReloadCache();
        }

        /// <summary>
        /// skipAudienceCheck makes this delete every instance on the page, including ones the
        /// current user cannot see. No edit permission is checked per instance.
        /// </summary>
        public void DeleteByNavigationId(Guid navigationId)
        {
            GetByNavigationId(navigationId, true)
                .Where(i => i.Id != null)
                .Select(i => i.Id.Value)
                .ToList()
                .ForEach(ExplicitDelete);
        }

        /// <summary>
        /// Rebuilds both caches from scratch. Instances without an id are skipped, and for
        /// duplicate ids only the first one read is kept.
        /// </summary>
        private void ReloadCache()
        {
            lock (_resetCacheLocker)
            {
                _allWidgetInstancesCache.Clear();
                _localizationCache.Clear();
                foreach (var widgetInstance in _widgetInstanceRepository.Get())
                {
                    if (widgetInstance.Id.HasValue && !_allWidgetInstancesCache.ContainsKey(widgetInstance.Id.Value))
                    {
                        _allWidgetInstancesCache.Add(widgetInstance.Id.Value, widgetInstance);
                    }
                }
            }
        }

        /// <summary>
        /// Each stored dashboards entry found for this id is parsed. Every "widgets" object at any
        /// depth loses the property named by the instance id, matched without regard to case. The
        /// whole root is saved again after each removal. Entries that are not JSON objects are
        /// skipped.
        /// </summary>
        private void DeleteWidgetInstanceFromPersonalization(Guid id)
        {
            foreach (var dashboardPreferences in _userStorageService.GetAllEntries("dashboardsKey", id.ToString()))
            {
                JObject root;
                if ((root = JsonConvert.DeserializeObject(dashboardPreferences.Value) as JObject) == null)
                    continue;

                foreach (var jWidgets in root.SelectTokens("$..widgets"))
                {
                    JObject jWidgetGroups;
                    if ((jWidgetGroups = jWidgets as JObject) == null)
                        continue;

                    // widgetinstanceid if exists as JProperty under any widget collection elements 
                    var toDelWidgets = jWidgetGroups.Property(id.ToString(), StringComparison.OrdinalIgnoreCase);
                    if (toDelWidgets == null)
                        continue;

                    // delete widgetid JProperty
                    toDelWidgets.Remove();

                    // save altered user preferences
                    _userStorageService.SetData("dashboardsKey", JsonConvert.SerializeObject(root, Formatting.None), dashboardPreferences.UserId);
                }
            }
        }

        /// <summary>
        /// Throws a user-facing error when CanBeModified is false.
        /// </summary>
        private void EnsureCanEdit(Guid id)
        {
            if (!CanBeModified(id))
            {
                throw new PandoraException(isUserFriendlyMessage: true, "NoUpdatePermissions", "You have no permissions to update widget instance");
            }
        }

        private Guid? GetOwner() => _userProfile.IsDevelopmentMode ? (Guid?)null : _userProfile.UserId;

        /// <summary>
        /// Has no EnsureCanEdit. The repository makes the copy with the current owner, the whole
        /// cache is reloaded, and the copied localization ids are passed to the localization cache
        /// as updates with no deletes.
        /// </summary>
        public void Copy(Guid id, Guid navigationId)
        {
            var localizations = _widgetInstanceRepository.Copy(id, navigationId, GetOwner()).Localizations;
            ResetCache();
            var changedLocalization = new Changes<LocalizationString>(false)
            {
                ForDelete = new List<LocalizationString>(),
                ForUpdate = localizations.Select(l => new LocalizationString { Key = l.Id }).ToList()
            };

            _widgetLocalization.UpdateCache(changedLocalization);
        }

        /// <summary>
        /// Reloads the whole cache rather than patching the moved entry's NavigationItem.
        /// </summary>
        public void Move(Guid id, Guid navigationId)
        {
            EnsureCanEdit(id);
            _widgetInstanceRepository.Move(id, navigationId);
            ResetCache();
        }

        /// <summary>
        /// Writes only when the editors differ and the user may modify the instance; otherwise it
        /// silently does nothing. Example: old {A, B} and new {B, A} is the same set, so nothing is
        /// written. Old {A} and new {A, A} differ in length, so it writes even though the sets
        /// match.
        /// </summary>
        public void SetEditors(Guid objectId, Guid[] editors)
        {
            Guid[] oldEditors = _widgetInstanceRepository.GetEditors(objectId);

            if ((oldEditors.Length != editors.Length
                || !new HashSet<Guid>(editors).SetEquals(new HashSet<Guid>(oldEditors)))
                && CanBeModified(objectId, oldEditors))
            {
                _widgetInstanceRepository.SetEditors(objectId, editors);
            }
        }

        /// <summary>
        /// An unknown id gives false. Development mode, admins and the owner always get true.
        /// Anyone else needs a non-empty editors list and a passing membership check.
        /// currentEditors, when given, replaces the repository lookup.
        /// </summary>
        public bool CanBeModified(Guid objectId, Guid[] currentEditors = null)
        {
            WidgetInstanceInfo widget = Get(objectId);

            if (widget == null) return false;

            if (_userProfile.IsDevelopmentMode 
                    || _userProfile.IsAdmin 
                    || _userProfile.UserId == widget.Owner) return true;

            Guid[] editors = currentEditors ?? _widgetInstanceRepository.GetEditors(objectId);

            return editors.Length != 0 && _audienceManager.CheckMembersAudience(_userProfile, editors, true);
        }
    }
}
