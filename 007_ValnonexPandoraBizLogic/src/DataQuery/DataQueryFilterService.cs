/*
 * Serves saved data query filters by merging the current user's own filters, read from the
 * repository, with system and configured-audience filters held under one shared cache key. The
 * result is narrowed by audience, and CanEdit is set on each filter from the user profile. Each
 * read of the cached set returns fresh copies, with localized titles and descriptions from a
 * second cache that is dropped whenever the filter set is refetched. Create and update check
 * permissions, validate the title, dataset view and condition tree, and run a trial query before
 * saving. Create and remove always clear the filter cache; update clears it only for a cached
 * filter.
 */
using Valnonex.Common;
using Valnonex.Common.Collections;
using Valnonex.Common.Extensions;
using Valnonex.Common.DomainModel;
using Valnonex.Common.Json;
using Valnonex.Contracts.Common.Security;
using Valnonex.Hosting.Contracts;
using Valnonex.Pandora.Contracts;
using Valnonex.Pandora.Contracts.DataQuery;
using Valnonex.Pandora.Contracts.DataQuery.Filter;
using Valnonex.Pandora.Contracts.Internationalization;
using Valnonex.Pandora.Persistence.Contracts;
using Valnonex.Pandora.Persistence.Contracts.DataContracts;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Valnonex.Persistence;
using Valnonex.Pandora.BizLogic.DataQuery;
using Valnonex.Pandora.Contracts.DataQuery.CompatibilityConverters;

namespace Valnonex.Pandora.BizLogic.DataQuery
{
    public class DataQueryFilterService : IDataQueryFilterService
    {
		private readonly IDataQueryFilterRepository _dataQueryFilterRepository;
		private readonly IAudienceManager _audienceManager;
		private readonly IDependencyResolver _resolver;

		/// <summary>
		/// Holds the system and configured-audience filter set under
		/// SystemConfiguredFiltersCacheKey. It stays null without a cache provider, and then every
		/// read goes to the repository.
		/// </summary>
		private readonly ICollectionCache<string, DataQueryFilterData[]> _filterCache;
	    /// <summary>
	    /// Per-filter localization attributes, keyed by filter id and stored under a single key.
	    /// </summary>
	    private readonly ICollectionCache<string, Dictionary<Guid, LocalizationDataAttribute[]>> _filterLocalizationCache;
	    
	    private const string SystemConfiguredFiltersCacheKey = "SystemConfiguredFilters";
	    private const string SystemConfiguredFiltersLocalizationCacheKey = "SystemConfiguredFiltersLocalization";

		public DataQueryFilterService(IDataQueryFilterRepository dataQueryFilterRepository, IPandoraUserProfile userProfile, IAudienceManager audienceManager, ICacheProvider cacheProvider, IDependencyResolver resolver)
		{
            _dataQueryFilterRepository = dataQueryFilterRepository;
            _resolver = resolver;
            UserProfile = userProfile;
            _audienceManager = audienceManager;
			
            // Without a provider both caches stay null, and every `?.` access on them falls back
            // to the repository or skips localization.
            if (cacheProvider == null)
                return;

		    _filterCache = cacheProvider.Create<string, DataQueryFilterData[]>("DataQueryFilters");
            _filterLocalizationCache = cacheProvider.Create<string, Dictionary<Guid, LocalizationDataAttribute[]>>("DataQueryFiltersLocalization");
        }

		public IPandoraUserProfile UserProfile { get; set; }

		public DataQueryFilterFull GetFilter(Guid filterId)
		{
			var filter = _dataQueryFilterRepository.GetFilter(filterId);
			// AdjustFilters only sets CanEdit and returns the same one-element array, so element 0
			// is the loaded filter.
			return filter == null ? null : AdjustFilters(new[] { filter })?[0];
		}

		/// <summary>
		/// With newLook every visible filter is kept; otherwise only filters bound to one of
		/// navigationItems are kept. Filters whose parent chain leaves the kept set are then
		/// dropped: if A's parent is B and B was filtered out, A is dropped too.
		/// </summary>
		public DataQueryFilterFull[] GetFiltersForNavigation(Guid[] navigationItems, Guid userId, bool newLook)
        {
			var userQueryFilters = GetUserQueryFilters(userId, Guid.Empty, Guid.Empty);
			var filters = userQueryFilters.Where(f => newLook || (f.NavigationItem.HasValue && navigationItems?.Contains(f.NavigationItem.Value) == true)).Cast<DataQueryFilterFull>().ToArray();
			// The same id can appear once per navigation item, so duplicates are removed before
			// ToDictionary, which would throw on a repeated key.
			var mapFilters = filters.DistinctBy(item => item.Id).ToDictionary(item => item.Id, item => item);

			return filters.Where(item => FilterByInheritance(item.Parent, mapFilters)).ToArray();
		}

		/// <summary>
		/// True for a root (no parent or Guid.Empty parent), or when every ancestor up the chain is
		/// present in mapFilters.
		/// </summary>
		private static bool FilterByInheritance(Guid? parentId, IReadOnlyDictionary<Guid, DataQueryFilterFull> mapFilters)
		{
			return !parentId.HasValue || parentId.Value == Guid.Empty ||
				   mapFilters.TryGetValue(parentId.Value, out var parentFilter) && FilterByInheritance(parentFilter.Parent, mapFilters);
		}

		public Dictionary<Guid, QueryFilterGroup[]> GetFilterQueryGroups(Guid[] filterIds, DataQueryRequestInfo dataQueryRequest)
		{
			var cachedFilters = GetDataQueryFiltersCache();
			var filters = cachedFilters.Where(f => filterIds.Contains(f.Id)).DistinctBy(f => f.Id).ToList();

			// Ids not in the cached set are loaded from the repository, scoped to the request's
			// query and dataset view.
			var idsForLoad = filterIds.Where(id => filters.TrueForAll(f => f.Id != id)).ToArray();

			if (idsForLoad.Length > 0)
			{
				filters.AddRange(GetFiltersFromRepository(new DataQueryFilterRequest{ Ids = idsForLoad, RelatedDataQuery = dataQueryRequest.DataQueryId, RelatedDatasetView = dataQueryRequest.DatasetViewId }));
			}

			// Only filters of the request's non-empty DataQueryId get an entry. Each value holds
			// the filter's own group first, then those of its parent, grandparent and so on.
			// Ancestors are looked up in the cached set only.
			return filters
				.Where(f => filterIds.Contains(f.Id) && dataQueryRequest.DataQueryId != Guid.Empty && f.DataQuery == dataQueryRequest.DataQueryId)
				.ToDictionary(f => f.Id,
							  f => GetFilterAncestors(f, cachedFilters, dataQueryRequest.ForceConsiderParentFilters)
								  .Select(q => q.QueryFilter.FromJson<QueryFilterGroup>())
								  .ToArray());
		}

		private DataQueryFilterData[] GetFiltersFromRepository(DataQueryFilterRequest request)
        {
			return _dataQueryFilterRepository.GetFilters(request);
        }

		private DataQueryFilterData[] AdjustFilters(DataQueryFilterData[] filters)
		{
		    if (filters == null) return Array.Empty<DataQueryFilterData>();
			
			var isCustomizationMode = UserProfile.IsCustomizationMode;
			var isAdmin = UserProfile.IsAdmin;
			var userId = UserProfile.UserId;
			foreach (var filter in filters)
			{
			    // An admin editing another user's system filter outside customization mode gets
			    // false; the owner always gets true.
			    filter.CanEdit = isCustomizationMode || filter.Owner == userId || (!filter.System && isAdmin);
			}

			return filters;
		}

		/// <summary>
		/// Returns the filter plus its ancestors, nearest first. The chain stops at a filter with
		/// no parent, at a parent missing from filters, or at a filter that neither forces nor
		/// considers parent filters; that last filter is still included.
		/// </summary>
		private static IEnumerable<DataQueryFilterData> GetFilterAncestors(DataQueryFilterData filter, DataQueryFilterData[] filters, bool forceConsiderParentFilters)
		{
			var _filters = new List<DataQueryFilterData>{ filter };
			if (!filter.Parent.HasValue || !forceConsiderParentFilters && !filter.ConsiderParentFilters)
				return _filters;

			var parentFilter = Array.Find(filters, f => f.Id == filter.Parent.Value);
			if (parentFilter != null)
			{
				_filters.AddRange(GetFilterAncestors(parentFilter, filters, forceConsiderParentFilters));
			}

			return _filters;
		}

		public DataQueryFilterInfo[] GetUserFilters(Guid dataQueryId, Guid datasetViewId)
		{
			if (dataQueryId == Guid.Empty)
			{
				throw new PandoraException("DataQueryIsNotSpecified", "Data Query is not specified");
			}

			var filters = GetUserQueryFilters(UserProfile.UserId, datasetViewId, dataQueryId);

			// A filter without DatasetView applies to every view. Hidden filters are excluded, and
			// duplicates per navigation item collapse to one entry per id.
			return filters.Where(f => f.DataQuery == dataQueryId && (datasetViewId == Guid.Empty || f.DatasetView == null || f.DatasetView == datasetViewId) && !f.Hidden)
				.ProjectedAs<DataQueryFilterInfoFull>()
				.DistinctBy(x => x.Id)
				.ToArray();

		}

		public Guid CreateFilter(DataQueryFilterCreate filter)
		{
			Guard.NullArgument(filter, nameof(filter));

			var newFilter = new DataQueryFilterFull(filter) { Parent = filter.Parent };
			// In development mode Owner is left as copied from the create request.
			if (!UserProfile.IsDevelopmentMode)
			{
				newFilter.Owner = UserProfile.UserId;
			}

			ValidateFilter(newFilter);

			var filterId = _dataQueryFilterRepository.AddFilter(newFilter, true);

			// The new filter may belong to the cached system or configured set, so the cache is
			// refetched on next read.
			ClearFiltersCache();

			return filterId;
		}

		public void UpdateFilter(DataQueryFilterUpdate filter)
		{
			Guard.NullArgument(filter, nameof(filter));

			var originFilter = GetFilter(filter.Id) ?? throw new PandoraException("DataFilterIsNotFound", "Data Filter is not found");

			// Update permissions depend on customization mode. RemoveFilter checks
			// IsDevelopmentMode instead.
			var isDevelopmentMode = UserProfile.IsCustomizationMode;

			if (originFilter.System && !isDevelopmentMode)
			{
				throw new PandoraException("ErrorModifyingSystemFilters", "System filters can be changed only by Administrator or in Development Mode");
			}

			// Unlike RemoveFilter, admin rights alone do not allow updating another user's filter.
			if (!originFilter.System && originFilter.Owner != UserProfile.UserId && !isDevelopmentMode)
			{
				throw new PandoraException("UpdatingIsNotAllowed", "Updating of another User's Data Source Filter is not allowed");
			}

            ValidateFilter(filter);

			_dataQueryFilterRepository.UpdateFilter(filter);
			// GetDataQueryFiltersCache may itself fill the cache from the repository before this
			// check.
			if (Array.Exists(GetDataQueryFiltersCache(), f => f.Id == filter.Id)) ClearFiltersCache();
		}

		private void ValidateFilter(DataQueryFilterCreate filter)
		{
			if (string.IsNullOrWhiteSpace(filter.Title))
            {
                throw new PandoraException("TitleIsEmpty", "`Title` is empty");
            }

            if (filter.Title.Length > 100)
            {
                throw new PandoraException("TitleLengthMore100", "`Title` length > 100");
            }

			if (filter.DatasetView == Guid.Empty)
			{
				throw new PandoraException("DatasetViewIsMandatory", "Dataset View is mandatory");
			}

			// Parses the JSON condition tree that is stored with the filter.
			var filters = filter.QueryFilter.FromJson<QueryFilterGroup>();

			ValidateFilterGroup(filters);

			var request = new DataQueryRequestInfo
			{
				CustomFilters = filters,
				DataQueryId = filter.DataQuery
			};

			// Runs the query once with the new conditions; any exception thrown here aborts the
			// save before the repository is touched. The result is discarded.
			_resolver.Get<IDataQueryService>().GetData(request, Guid.NewGuid(), false);
		}

		/// <summary>
		/// Walks the condition tree recursively; a null group or null child list passes.
		/// </summary>
		private void ValidateFilterGroup(QueryFilterGroup group)
		{
			if (group == null) return;

			if (!UserProfile.IsAdmin && !UserProfile.IsCustomizationMode && group.Conditions != null && Array.Exists(group.Conditions, c => c.IsExpression))
			{
				throw new PandoraException("SaveExpressionConditionsIsNotAllowed", "You have no permissions to save expression conditions");
			}

			// IsNull and IsNotNull need no value. Every other operator needs a non-empty Value
			// array.
			if (group.Conditions != null)
				foreach (var condition in group.Conditions
					.Where(c => c.Operator != QueryFilterOperator.IsNull && c.Operator != QueryFilterOperator.IsNotNull))
				{
					if (condition.Value == null || condition.Value.Length == 0)
						throw new PandoraException("EmptyValue", "There is no value for Search Filter condition for Property `{0}`", new object[] { condition.Property });

					var specialOperationsForSpecificTypes = condition.Operator == QueryFilterOperator.Between || condition.Operator == QueryFilterOperator.NotBetween;

					// An empty first value is accepted only for Between and NotBetween with a
					// non-empty second value. For example Between ["", "10"] passes, while Equals
					// [""] and Between [""] fail.
					if (string.IsNullOrEmpty(condition.Value[0]) && (!specialOperationsForSpecificTypes || condition.Value.Length < 2 || string.IsNullOrEmpty(condition.Value[1])))
						throw new PandoraException("WrongValue", "Wrong Value for Search Filter condition for Property `{0}`", new object[] { condition.Property });
				}

			if (group.Groups == null) return;

			foreach (var currentGroup in group.Groups)
			{
				ValidateFilterGroup(currentGroup);
			}
		}

		public void RemoveFilter(Guid filterId)
        {
            // Guid.Empty is rejected before any repository lookup.
            if (filterId == Guid.Empty)
            {
                throw new ArgumentNullException(nameof(filterId));
            }

            var filter = GetFilter(filterId) ?? throw new PandoraException("DataFilterIsNotFound", "Data Filter is not found");

			var isDevelopmentMode = UserProfile.IsDevelopmentMode;

			if (filter.System && !isDevelopmentMode)
            {
                throw new PandoraException("RemoveIsNotAllowed", "System filters can be removed only in Development Mode");
            }

            // Admins may remove other users' non-system filters; system filters need development
            // mode.
            if (!filter.System && filter.Owner != UserProfile.UserId && !UserProfile.IsAdmin && !isDevelopmentMode)
            {
                throw new PandoraException("RemovingFilterOfAnotherUserIsNotAllowed", "Removing Data Source Filter of another user is not allowed");
            }

		    // The cache is cleared only after a successful removal. Persistence failures are
		    // rethrown wrapped in PandoraException.
		    try
		    {
				_dataQueryFilterRepository.RemoveFilter(filterId);
				ClearFiltersCache();
		    }
		    catch (PersistenceException exception)
		    {
			    throw new PandoraException(exception);
		    }
		}

        private IEnumerable<DataQueryFilterData> GetUserQueryFilters(Guid userId, Guid datasetViewId, Guid dataQueryId)
        {
			// The user's own filters come from the repository, excluding configured-audience
			// entries.
			var request = new DataQueryFilterRequest { OwnerId = userId, ConfiguredAudience = false, RelatedDataQuery = dataQueryId, RelatedDatasetView = datasetViewId };
			var userFilters = GetFiltersFromRepository(request);
            var userFiltersId = userFilters.Select(f => f.Id);

			// Cached filters are added unless the user already owns the same id. Guid.Empty for
			// query or dataset view means no restriction on that field.
			var systemFilters =	GetDataQueryFiltersCache()
                .Where(f => !userFiltersId.Contains(f.Id)
                    && (Guid.Empty.Equals(dataQueryId) || f.DataQuery == dataQueryId)
                    && (!f.DatasetView.HasValue || datasetViewId == Guid.Empty || f.DatasetView == datasetViewId))
                .Select(q => new DataQueryFilterData(q));

            // Keeps filters the user owns or whose audience matches the profile. Deduplication
            // keys on id plus navigation item, so one filter bound to two navigation items stays
            // twice.
            return AdjustFilters(userFilters.Union(systemFilters)
				.Where(f => f.Owner == userId || _audienceManager.CheckAudience(UserProfile, f.Audience, false))
				.DistinctBy(f => f.Id.ToString().ToLowerInvariant() + (!f.NavigationItem.HasValue ? "" : f.NavigationItem.ToString().ToLowerInvariant()))
				.ToArray());
		}

		private DataQueryFilterData[] GetDataQueryFiltersCache()
		{
			// The factory runs only when the key is missing. It drops the localization entry so
			// translations are reloaded for the newly fetched ids.
			var filters = _filterCache?.AddOrGetExisting(SystemConfiguredFiltersCacheKey, () =>
			{
				_filterLocalizationCache?.RemoveEntry(SystemConfiguredFiltersLocalizationCacheKey);
				var request = new DataQueryFilterRequest { ConfiguredAudience = true, SystemOrConfiguredAudience = true };
                return GetFiltersFromRepository(request);
			}) ?? GetFiltersFromRepository(new DataQueryFilterRequest { ConfiguredAudience = true, SystemOrConfiguredAudience = true });

			// Localization is reapplied on every read to copies of the cached instances.
			filters = filters?.Select(f => new DataQueryFilterData(f)).ToArray();
			// Applied to the copies, so the cached instances keep their repository titles.
			LocalizeQueryFilters(filters);

            return filters;
		}

		private void LocalizeQueryFilters(IReadOnlyCollection<DataQueryFilterData> queryFilters)
		{
            if (queryFilters == null || queryFilters.Count == 0) { return; }

            var queryFiltersId = queryFilters.Select(f => f.Id).ToArray();
            // The localization dictionary is fetched for the ids passed on the first fill only.
            // Later calls reuse it whatever ids they pass.
            var localization = _filterLocalizationCache?.AddOrGetExisting(SystemConfiguredFiltersLocalizationCacheKey, () => _dataQueryFilterRepository.GetSchemaLocalization(queryFiltersId));

			if (localization == null)
                return;

            foreach (var item in queryFilters)
            {
                // Filters without localization keep their titles and descriptions.
                if (!localization.TryGetValue(item.Id, out var filterLocalization) || filterLocalization == null || filterLocalization.Length == 0) { continue; }

				var (nameShortDesc, nameShortDescNeutral) = GetTranslation(filterLocalization, "name");
				var (description, _) = GetTranslation(filterLocalization, "description");

				// Title and TitleNeutral change only when a translation exists. Description is
				// always overwritten, and becomes null when no description translation is found.
				if (nameShortDesc != null)
				{
					item.Title = nameShortDesc;
				}
				if (nameShortDescNeutral != null)
				{
					item.TitleNeutral = nameShortDescNeutral;
				}
				item.Description = description;

			}
		}

		/// <summary>
		/// Matches the attribute name case-insensitively against a lowercase name. The value falls
		/// back from the current culture to its parent, for example de-AT to de; the neutral value
		/// uses the invariant culture.
		/// </summary>
		private static (string value, string neutralValue) GetTranslation(LocalizationDataAttribute[] localization, string name)
		{
			var translations = Array.Find(localization, l => l.AttributeName.ToLower() == name)?.Translations?.ToList();

			string GetTranslation(int lcid) => translations?.Find(l => l.Lcid == lcid)?.Value;

			return (GetTranslation(CultureInfo.CurrentCulture.LCID) ?? GetTranslation(CultureInfo.CurrentCulture.Parent.LCID), GetTranslation(CultureInfo.InvariantCulture.LCID));
		}

		/// <summary>
		/// Only the filter entry is removed; the localization entry is dropped when the filter set
		/// is next fetched.
		/// </summary>
		public void ClearFiltersCache()
        {
	        _filterCache?.RemoveEntry(SystemConfiguredFiltersCacheKey);
        }
    }
}
