/*
 * Serves widget categories whose Title and Description are swapped for translations in the calling
 * thread's culture. Two caches back it. One holds the stored categories and the other holds the
 * localization lookup. Each is filled from its repository on first use, and ResetCache drops both
 * together. Get copies the cached categories, and Localize then replaces text per category. Stored
 * text is kept wherever no usable translation exists.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Valnonex.Common.Collections;
using Valnonex.Pandora.Contracts.ContentWidget;
using Valnonex.Pandora.Contracts.Internationalization;
using Valnonex.Pandora.Persistence.Contracts;

namespace Valnonex.Pandora.BizLogic.ContentWidget
{
    public class WidgetCategoryService : IWidgetCategoryService
    {
        private const string AllWidgetCategoriesCacheKey = "AllWidgetCategories";

        private readonly IWidgetCategoryRepository _widgetCategoryRepository;

        private readonly IDataLocalizationRepository _dataLocalizationRepository;

        private readonly ICollectionCache<string, WidgetCategoryInfo[]> _allWidgetCategoriesCache;

        /// <summary>
        /// Maps a category Id to its localized attribute rows; only one entry is ever stored, under
        /// a fixed key.
        /// </summary>
        private readonly ICollectionCache<string, Dictionary<Guid, LocalizationDataAttribute[]>> _localizationCache;

        public WidgetCategoryService(ICacheProvider cacheProvider, IWidgetCategoryRepository widgetCategoryRepository, IDataLocalizationRepository dataLocalizationRepository)
        {
            _widgetCategoryRepository = widgetCategoryRepository;
            _dataLocalizationRepository = dataLocalizationRepository;
            this._allWidgetCategoriesCache = cacheProvider.Create<string, WidgetCategoryInfo[]>("WidgetCategories");
            this._localizationCache = cacheProvider.Create<string, Dictionary<Guid, LocalizationDataAttribute[]>>("WidgetCategoryLocalization");
        }

        /// <summary>
        /// Drops both the category list and the localization lookup so the next read reloads each
        /// from its repository.
        /// </summary>
        /// <summary>
        /// Every widget category, in the current culture. The stored categories are cached; each call
        /// localizes its own copies, so the cache keeps the stored text.
        /// </summary>
        public WidgetCategoryInfo[] Get()
        {
            var categories = _allWidgetCategoriesCache.AddOrGetExisting(AllWidgetCategoriesCacheKey, _widgetCategoryRepository.GetAll)
                .Select(c => new WidgetCategoryInfo { Id = c.Id, Title = c.Title, Description = c.Description, Image = c.Image })
                .ToArray();
            Localize(categories);
            return categories;
        }

        public void ResetCache()
        {
            this._allWidgetCategoriesCache.RemoveEntry(AllWidgetCategoriesCacheKey);
            this._localizationCache.Clear();
        }

        private void Localize(WidgetCategoryInfo[] categories)
        {
            // The Title and Description translations are loaded in one repository call and reused
            // until ResetCache clears this cache.
            var localization = _localizationCache.AddOrGetExisting("WidgetCategoryLocalizationKey", () => _dataLocalizationRepository.GetLocalization("PDRWidgetCategoryClass", new []{"Title", "Description"}));
            // If the repository gives no lookup, every category keeps its stored text.
            if (localization == null) return;

            foreach (var category in categories)
            {
                // A category with no localization entry keeps its stored Title and Description.
                if (!localization.TryGetValue(category.Id, out var localizationData)) continue;

                // A null result keeps the stored text. That covers no matching attribute, no
                // translation for the culture or an empty value.
                category.Title = GetLocalizedValue(localizationData, "Title") ?? category.Title;
                category.Description = GetLocalizedValue(localizationData, "Description") ?? category.Description;
            }
        }

        private static string GetLocalizedValue(LocalizationDataAttribute[] localization, string columnName)
        {
            // Finds the attribute row named columnName, ignoring case. If no row matches, null is
            // returned.
            var translations = Array.Find(localization, loc => loc.AttributeName.Equals(columnName, StringComparison.InvariantCultureIgnoreCase))?.Translations.ToList();
            if (translations == null) return null;

            var culture = Thread.CurrentThread.CurrentCulture;
            // The exact culture is tried first, then its parent. For example, under fr-CA with
            // only a fr translation, the first Find returns null and the second returns the fr
            // entry.
            var value = translations.Find(l => l.Lcid == culture.LCID) ?? translations.Find(l => l.Lcid == culture.Parent.LCID);
            // An empty string is treated as missing, so the caller falls back to the stored text.
            return value?.Value == "" ? null : value?.Value;
        }
    }
}
