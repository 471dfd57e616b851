/*
 * Serves the flow action categories read from IFlowActionCategoryRepository, keeping the list in a
 * cache made by the optional cache provider. Each read from the repository also drops the cached
 * localization, so localization is not carried over from an earlier list. When localization is
 * asked for, names and descriptions are written onto copies, and a missing localized value keeps
 * the repository text. ClearCache drops both cached entries, so the next call reloads from the
 * repository.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Valnonex.Common.Collections;
using Valnonex.DWP.Workflows.Contracts.DataContracts.Actions.Categories;
using Valnonex.DWP.Workflows.Contracts.Persistence;
using Valnonex.DWP.Workflows.Contracts.Services;
using Valnonex.Pandora.Contracts.Internationalization;

namespace Valnonex.DWP.Workflows.BizLogic
{
    public partial class FlowActionCategoryService : BaseLocalizableService, IFlowActionCategoryService
    {
        public FlowActionCategoryService(IFlowActionCategoryRepository categoryRepository,
            ICacheProvider cacheProvider)
        {
            _categoryRepository = categoryRepository;

            // With no cache provider both caches stay null: categories are then read from the
            // repository on every call and ClearCache does nothing.
            _categoriesLocalizationCache = cacheProvider?.Create<string, Dictionary<Guid, LocalizationDataAttribute[]>>(
                "FlowActionsCategoriesLocalizationCache");
            _categoriesCache = cacheProvider?.Create<string, FlowActionCategoryInfo[]>("FlowActionsCategoriesCache");
        }

        public FlowActionCategoryInfo[] GetCategories(bool localize = true)
        {
            var categories = GetAllCategories();
            if (localize)
            {
                // Localization is written onto copies, so the cached categories keep their own text.
                categories = categories?.Select(c => new FlowActionCategoryInfo { Id = c.Id, Name = c.Name, Description = c.Description }).ToArray();
                LocalizeCategories(categories);
            }
            return categories;
        }

        public void ClearCache()
        {
            _categoriesCache?.RemoveEntry(CategoriesCacheKey);
            ClearLocalizationCache();
        }

        /// <summary>
        /// The repository is called only when the cache holds no entry for the key. A null from the
        /// cache becomes an empty array, but the uncached path passes a null through, which
        /// GetCategories and LocalizeCategories both tolerate.
        /// </summary>
        private FlowActionCategoryInfo[] GetAllCategories() =>
            _categoriesCache == null
                ? GetCategoriesInternal()
                : _categoriesCache.AddOrGetExisting(CategoriesCacheKey, GetCategoriesInternal) ??
                  Array.Empty<FlowActionCategoryInfo>();

        private void ClearLocalizationCache()
        {
            _categoriesLocalizationCache?.RemoveEntry(CategoriesLocalizationCacheKey);
        }

        /// <summary>
        /// Localization is written onto the category objects given, which are copies of the cached
        /// ones.
        /// </summary>
        private void LocalizeCategories(IReadOnlyCollection<FlowActionCategoryInfo> categories)
        {
            if (categories == null || categories.Count == 0)
                return;

            var localization = GetCategoriesLocalization();
            if (localization == null)
                return;

            foreach (var category in categories)
            {
                // Categories without localization data, or with an empty attribute list, keep
                // their repository text.
                if (!localization.TryGetValue(category.Id, out var dataAttributes)
                    || dataAttributes == null || dataAttributes.Length == 0)
                    continue;

                category.Description = GetLocalizedAttribute(dataAttributes, "Description") ?? category.Description;
                category.Name = GetLocalizedAttribute(dataAttributes, "Name")                ?? category.Name;
            }
        }

        private FlowActionCategoryInfo[] GetCategoriesInternal()
        {
            // Cleared first so localization cached for an earlier list is not applied to the one
            // being loaded.
            ClearLocalizationCache();
            return _categoryRepository.GetCategories();
        }

        private readonly ICollectionCache<string, Dictionary<Guid, LocalizationDataAttribute[]>>
            _categoriesLocalizationCache;

        private readonly ICollectionCache<string, FlowActionCategoryInfo[]> _categoriesCache;

        private const string CategoriesCacheKey = "FlowActionsCategories";

        private const string CategoriesLocalizationCacheKey = "FlowActionCategoriesLocalization";

        private IFlowActionCategoryRepository _categoryRepository;
    }
}
