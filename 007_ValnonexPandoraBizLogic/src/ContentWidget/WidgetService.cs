/*
 * Serves the user widgets, ordered by name, with each Title set to the translation for the calling
 * thread's culture. The list is loaded once through the common service and cached. While loading,
 * each widget's untranslated title is recorded in _defaultTitles. Localize writes titles onto the
 * array the cache returned rather than onto copies. Because of this, a widget with no translation
 * in the current culture is given its recorded default title again. ResetCache clears the common
 * service's widget cache, the cached list and the localization lookup.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Valnonex.Common.Collections;
using Valnonex.Pandora.Contracts;
using Valnonex.Pandora.Contracts.ContentWidget.Widget;
using Valnonex.Pandora.Contracts.Internationalization;
using Valnonex.Pandora.Persistence.Contracts;

namespace Valnonex.Pandora.BizLogic.ContentWidget
{
    public class WidgetService : IWidgetService
    {
        private const string AllWidgetsCacheKey = "AllWidgets";

        private readonly IContentWidgetCommonService _contentWidgetCommonService;

        private readonly IDataLocalizationRepository _dataLocalizationRepository;

        private readonly ICollectionCache<string, WidgetInfo[]> _allContentWidgetsCache;

        private readonly ICollectionCache<string, Dictionary<Guid, LocalizationDataAttribute[]>> _localizationCache;

        /// <summary>
        /// Untranslated titles keyed by WidgetId. Entries are written only when the list loader
        /// runs and are overwritten on each reload. ResetCache does not clear them.
        /// </summary>
        private readonly ConcurrentDictionary<Guid, string> _defaultTitles = new ConcurrentDictionary<Guid, string>();

        public WidgetService(ICacheProvider cacheProvider, IContentWidgetCommonService contentWidgetCommonService, IDataLocalizationRepository dataLocalizationRepository)
        {
            _contentWidgetCommonService = contentWidgetCommonService;
            _dataLocalizationRepository = dataLocalizationRepository;
            this._allContentWidgetsCache = cacheProvider.Create<string, WidgetInfo[]>("Widgets");
            this._localizationCache = cacheProvider.Create<string, Dictionary<Guid, LocalizationDataAttribute[]>>("WidgetServiceWidgetTitleLocalization");
        }

        public WidgetInfo[] Get()
        {
            var result = this._allContentWidgetsCache.AddOrGetExisting(
                AllWidgetsCacheKey,
                () =>
                {
                    var widgets = _contentWidgetCommonService.GetWidgetsByType(ContentWidgetType.UserWidget)
                        .OrderBy(w => w.Name)
                        .Cast<WidgetInfo>()
                        .ToArray();
                    foreach (var w in widgets)
                    {
                        // These titles are recorded before any localization, so they hold the
                        // untranslated text.
                        _defaultTitles[w.WidgetId] = w.Title;
                    }
                    return widgets;
                });

            this.Localize(result);

            return result;
        }

        public void ResetCache()
        {
            _contentWidgetCommonService.ClearWidgetsCache();
            this._allContentWidgetsCache.RemoveEntry(AllWidgetsCacheKey);
            this._localizationCache.Clear();
        }

        private void Localize(WidgetInfo[] widgets)
        {
            // The Title translations are loaded once and reused until ResetCache clears this
            // cache.
            var localization = _localizationCache.AddOrGetExisting("WidgetServiceWidgetTitleLocalizationKey", () => _dataLocalizationRepository.GetLocalization("PDRContentWidgetClassWidget", new[] { "Title" }));
            // If the repository gives no lookup, every widget keeps whatever title it currently
            // has.
            if (localization == null) return;

            foreach (var widget in widgets)
            {
                if(!localization.TryGetValue(widget.WidgetId, out var localizationData)) continue;

                // Only the Title attribute is used, matched ignoring case. A widget without one
                // keeps its current title unchanged.
                var title = Array.Find(localizationData, loc => loc.AttributeName.Equals("Title", StringComparison.InvariantCultureIgnoreCase))?.Translations.ToList();
                if (title == null) continue;

                var culture = Thread.CurrentThread.CurrentCulture;
                // The exact culture is tried first, then its parent culture.
                var translation = title.Find(l => l.Lcid == culture.LCID) ?? title.Find(l => l.Lcid == culture.Parent.LCID);
                // An empty string counts as a translation here. Only a missing translation or a
                // null value falls back to the recorded default title.
                if(translation?.Value != null)
                {
                    widget.Title = translation.Value;
                }
                else if (_defaultTitles.TryGetValue(widget.WidgetId, out var defaultTitle))
                {
                    widget.Title = defaultTitle;
                }
            }
        }
    }
}
