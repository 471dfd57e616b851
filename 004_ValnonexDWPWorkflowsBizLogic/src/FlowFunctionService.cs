/*
 * Builds the list of flow functions for callers by loading the full function records, mapping each
 * category value to a display string from pickup data and replacing descriptions with localized
 * text where present. The full list is kept in one cache entry, and localization data in a
 * separate cache. Every reload from the repository first drops the localization entry, so
 * localization is rebuilt to match the newly loaded functions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Valnonex.Common.Collections;
using Valnonex.DWP.Workflows.Contracts;
using Valnonex.DWP.Workflows.Contracts.DataContracts;
using Valnonex.DWP.Workflows.Contracts.RepositoryContracts;
using Valnonex.DWP.Workflows.Contracts.Services;
using Valnonex.Pandora.Contracts.Internationalization;

namespace Valnonex.DWP.Workflows.BizLogic
{
    public partial class FlowFunctionService : BaseLocalizableService, IFlowFunctionService
    {
        #region Fields

        private readonly IFlowFunctionRepository _repoFlowFunction;
        private readonly IWdDbHelper _wdDbHelper;

        /// <summary>
        /// Holds one entry that maps function ids to their localization attributes; null when no
        /// cache provider is supplied.
        /// </summary>
        private readonly ICollectionCache<string, Dictionary<Guid, LocalizationDataAttribute[]>> _functionsLocalizationCache;
        private readonly ICollectionCache<string, FlowFunctionFullInfo[]> _functionsCache;

        private const string FunctionsCacheKey = "FlowActionsFunctions";
        private const string FunctionsLocalizationCacheKey = @"FlowActionFunctionsLocalization";

        #endregion

        #region Constructors

        /// <summary>
        /// A null cacheProvider leaves both caches null, so every lookup goes straight to the
        /// repository.
        /// </summary>
        public FlowFunctionService(IFlowFunctionRepository functionRepository, ICacheProvider cacheProvider, IWdDbHelper wdDbHelper)
        {
            _repoFlowFunction = functionRepository;
            _wdDbHelper = wdDbHelper;

            // we are using special cache for localization to make cache invalidation quicker because
            // we don't know all localization entries in advance, so simple approach will lead to using constant string keys for them
            _functionsLocalizationCache = cacheProvider?.Create<string, Dictionary<Guid, LocalizationDataAttribute[]>>(@"FlowActionsFunctionsLocalizationCache");
            _functionsCache = cacheProvider?.Create<string, FlowFunctionFullInfo[]>(@"FlowActionsFunctionsCache");
        }

        #endregion

        #region Methods

        public FlowFunctionInfo[] GetFunctions(bool onlyEnabled = false)
        {
            var allFunctions = GetAllFunctions();

            // Maps category values to display strings; a function whose CategoryValue is not in
            // this map gets a null Category.
            var funcCategories = _wdDbHelper.GetPickupData("DWPWorkflowFunctionPickupCategory", "Value", "DisplayString");

            // New FlowFunctionInfo objects are built here, so the description rewrite below
            // changes these copies and not the cached FlowFunctionFullInfo records.
            var result = allFunctions.Where(f => !onlyEnabled || f.Enabled).Select(f => new FlowFunctionInfo
            {
                Name = f.Name,
                Description = f.Description,
                Category = funcCategories.TryGetValue(f.CategoryValue, out var r) ? r : null,
                Parameters = f.Parameters,
                ReturnType = f.ReturnType,
                Id = f.Id,
                Enabled = f.Enabled
            }).ToArray();

            LocalizeFunctions(result);

            return result;
        }

        private FlowFunctionFullInfo[] GetAllFunctions()
        {
            // A null value from the cache becomes an empty array, while the uncached path returns
            // the repository result unchanged.
            return _functionsCache != null
                ? _functionsCache.AddOrGetExisting(FunctionsCacheKey, GetAllFunctionsInternal) ?? Array.Empty<FlowFunctionFullInfo>()
                : GetAllFunctionsInternal();
        }

        private void ClearLocalizationCache()
        {
            _functionsLocalizationCache?.RemoveEntry(FunctionsLocalizationCacheKey);
        }

        private void LocalizeFunctions(IReadOnlyCollection<FlowFunctionInfo> functions)
        {
            if (functions == null || functions.Count == 0)
            {
                return;
            }

            var functionsLocalization = GetFunctionsLocalization();
            if (functionsLocalization == null)
            {
                return;
            }

            foreach (var function in functions)
            {
                // Functions with no entry or an empty attribute array keep their original
                // description.
                if (!functionsLocalization.TryGetValue(function.Id, out var attributes) || attributes == null || attributes.Length == 0)
                    continue;

                // The repository description stays unless a non-null localized Description is
                // found.
                function.Description = GetLocalizedAttribute(attributes, "Description") ?? function.Description;
            }
        }

        private FlowFunctionFullInfo[] GetAllFunctionsInternal()
        {
            // Without a cache this runs on every GetFunctions call, so the localization entry is
            // dropped each time.
            ClearLocalizationCache();

            return _repoFlowFunction.GetFunctions();
        }

        #endregion
    }
}
