/*
 * Supplies the category localization, read straight from the category repository or, when a cache
 * is set, through that cache under one fixed key.
 */
using System;
using System.Collections.Generic;
using Valnonex.Pandora.Contracts.Internationalization;

namespace Valnonex.DWP.Workflows.BizLogic
{
    public partial class FlowActionCategoryService
    {
        private Dictionary<Guid, LocalizationDataAttribute[]> GetCategoriesLocalization() =>
            _categoriesLocalizationCache == null
                ? _categoryRepository.GetCategoriesSchemaLocalization()
                : _categoriesLocalizationCache.AddOrGetExisting(CategoriesLocalizationCacheKey, _categoryRepository.GetCategoriesSchemaLocalization);
    }
}
