/*
 * Builds the navigation menus shown to the current user and answers questions about them: which
 * applications they reach, who their audience is, and who may edit them. Every read path starts
 * from GetNavigationItems, which returns the full item set from a single-entry cache or from the
 * repository, and then narrows it by UI look, audience, workspace ownership, license and
 * application. GetNavigation turns the narrowed items into a tree, adds structure items and
 * data-query filters, and localizes titles. Report items and the localization map have their own
 * single-entry caches. Edits go through permission checks, and UpdateNavigationItem calls
 * ClearCache so that the next read reloads everything.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using Valnonex.Common;
using Valnonex.Common.Collections;
using Valnonex.Common.DomainModel;
using Valnonex.Common.Json;
using Valnonex.Common.Linq;
using Valnonex.Contracts.Common.Security;
using Valnonex.Pandora.BizLogic.Audience;
using Valnonex.ServiceConnection.Contracts.ContractCall;
using Valnonex.Pandora.BizLogic.Licensing;
using Valnonex.Pandora.Contracts;
using Valnonex.Pandora.Contracts.DataQuery;
using Valnonex.Pandora.Contracts.DataQuery.Filter;
using Valnonex.Pandora.Contracts.Generic;
using Valnonex.Pandora.Contracts.Internationalization;
using Valnonex.Pandora.Contracts.User;
using Valnonex.Pandora.Contracts.Workspace;
using Valnonex.Pandora.Persistence.Contracts;
using Valnonex.Pandora.Persistence.Contracts.DataContracts;
using Valnonex.Persistence.Contracts;
using Valnonex.Hosting.Contracts;
using Valnonex.Persistence.Contracts.Attributes;

namespace Valnonex.Pandora.BizLogic
{
	public partial class NavigationService : INavigationService
	{
		/// <summary>
		/// Widget id that marks report navigation items; the report loader keeps only items whose
		/// Widget equals it.
		/// </summary>
		private static readonly Guid WidgetForReportsAllApplicationsObjectId = new Guid("9c3affa4-534b-cae5-04e1-08d6254b0f97");
		/// <summary>
		/// Item that an admin keeps even when the audience check fails in FilterByAudienceEx.
		/// </summary>
		private static readonly Guid WorkspacesNavigationId = new Guid("6B32DE08-BA18-B4A4-B410-5649880312C8");
		private readonly IAudienceManager _audienceManager;
		private readonly IDependencyResolver _resolver;
		private readonly IFragmentService _fragmentService;
        private readonly ILog _log;
        private readonly IWorkspaceService _workspaceService;
        /// <summary>
        /// Counts missing-root errors logged by GetNavigation; logging stops once it reaches two
        /// for this instance.
        /// </summary>
        private int _missingRootErrorsLogged;

        /// <summary>
        /// Each cache holds one entry under its constant key, so ClearCache can drop it by key.
        /// </summary>
        private const string NavigationItemsCacheKey = "NavigationItems";
		private const string NavigationItemsLocalizationCacheKey = "NavigationItemsLocalization";
		private const string NavigationItemsReportCacheKey = "NavigationItemsReport";
		/// <summary>
		/// These caches stay null when no cache provider is given; every reader checks for null and
		/// then loads directly.
		/// </summary>
		private readonly ICollectionCache<string, NavigationItemData[]> _navigationItemsCache;
		private readonly ICollectionCache<string, Dictionary<Guid, LocalizationDataAttribute[]>> _navigationItemsLocalizationCache;
		private readonly ICollectionCache<string, NavigationItemData[]> _navigationItemsReportCache;

		private INavigationRepository Repository { get; }
		private ILicenseCheck LicenseCheck { get; }
		private IDataQueryFilterService DataQueryFilterService { get; }

		public IPandoraUserProfile UserProfile { get; set; }

		public NavigationService(INavigationRepository repository, IDataQueryFilterService dataQueryFilterService, IPandoraUserProfile userProfile, IAudienceManager audienceManager, ICacheProvider cacheProvider, ILicenseCheck licenseCheck, IDependencyResolver resolver, IFragmentService fragmentService, IWorkspaceService workspaceService, ILog log)
		{
			UserProfile = userProfile;
			Repository = repository;

			DataQueryFilterService = dataQueryFilterService;
			_audienceManager = audienceManager;
            _resolver = resolver;
            _fragmentService = fragmentService;
            _log = log;
            _workspaceService = workspaceService;

            LicenseCheck = licenseCheck;

			// Without a provider the service still works, but each call reloads from the
			// repository.
			if (cacheProvider == null)
				return;

			_navigationItemsCache = cacheProvider.Create<string, NavigationItemData[]>("NavigationItemsCache");
			_navigationItemsLocalizationCache = cacheProvider.Create<string, Dictionary<Guid, LocalizationDataAttribute[]>>("NavigationItemsLocalizationCache");
			_navigationItemsReportCache = cacheProvider.Create<string, NavigationItemData[]>("NavigationItemsReportCache");
		}

        /// <summary>
        /// isNewLook overrides the profile's look; with filterByLook set, classic-UI users get the
        /// items with dashboards removed.
        /// </summary>
        private NavigationItemData[] GetNavigationItems(bool filterByLook = true, bool? isNewLook = null)
        {
            Func<NavigationItemData[]> loadItems = () =>
            {
                // A fresh item load also drops the localization entry, so the localization map is
                // rebuilt on its next use instead of kept from before the reload.
                _navigationItemsLocalizationCache?.RemoveEntry(NavigationItemsLocalizationCacheKey);

                // The repository read runs while the invariant-culture context from the resolver
                // is in scope, and the context is disposed when the block exits; per-user
                // translations are applied later in LocalizeNavigationItems.
                using (_resolver.Get<Valnonex.Persistence.Contracts.IInvariantCultureContext>())
                {
                    return Repository.GetNavigationItems();
                }
            };
            // AddOrGetExisting runs the loader only when the key is absent; otherwise the cached
            // array is returned.
            var items = _navigationItemsCache != null ? _navigationItemsCache.AddOrGetExisting(NavigationItemsCacheKey, loadItems) : loadItems();

            // When isNewLook is null the profile decides; a false result means the classic UI.
            if (filterByLook && !(isNewLook ?? UserProfile.IsNewLook())) // old UI
            {
                items = items.Where(FilterByClassicUi).ToArray();
            }

            return items;
        }

        private static bool FilterByClassicUi(NavigationItemBase navigationItem) => !IsDashboard(navigationItem);

        /// <summary>
        /// Dashboards are the items whose ImplementationType is "W", compared without regard to
        /// case.
        /// </summary>
        private static bool IsDashboard(NavigationItemBase navigationItem) =>
            navigationItem.ImplementationType.Equals("W", StringComparison.OrdinalIgnoreCase);

        /// <summary>
        /// Keeps an application when at least one licensed item of its group passes the audience
        /// check for the given ownership, or for the profile when none is given. Example:
        /// application A has items 1 and 2; item 1 is unlicensed and item 2 is licensed but
        /// disabled, so A is left out. The look comes from the ownership only when it is UserData.
        /// </summary>
        public Guid[] GetApplicationIdsFromAvailableNavigationItems(Func<Guid, bool> applicationPredicate = null, IUserOwnership userOwnershipData = null)
        {
            return GetNavigationItems(true, (userOwnershipData as UserData)?.IsNewLook)
                .Where(w =>  w.Application.HasValue && (applicationPredicate == null || applicationPredicate(w.Application.Value)))
                .GroupBy(g => g.Application)
                .Where(w => LicenseCheck.FilterLicensedItems(w).Any(n => FilterByAudienceEx(n, userOwnershipData)))
                .Select(s => s.Key!.Value)
                .ToArray();
        }

        public Guid[] GetApplicationIdsContainsReportsNavigationItem(Func<Guid?, bool> filterFn = null)
        {
            // The loader's result is cached under NavigationItemsReportCacheKey, so the parent
            // walk below runs once per cache lifetime.
            Func<NavigationItemData[]> loadReportItems = () =>
            {

                var items = GetNavigationItems();
                var filteredItems = items.Where(w => w.Widget.HasValue && w.Widget == WidgetForReportsAllApplicationsObjectId).ToList();
                // A report item with no application and a non-empty parent takes the application
                // of its nearest ancestor that has one.
                foreach (var item in filteredItems.Where(n => !n.Application.HasValue && n.Parent != Guid.Empty))
                {
                    var parentId = item.Parent;
                    NavigationItemData parItem;
                    // Example: item X has parent P1 without an application, and P1's parent P2 has
                    // application A. The first pass finds P1 and moves to P2; the second pass
                    // copies A to X and ends the loop. When an id is not found, the walk stops and
                    // X stays without an application.
                    do {
                        parItem = Array.Find(items, ni => ni.Id == parentId);
                        if (parItem == null)
                            break;
                        if (!parItem.Application.HasValue)
                            parentId = parItem.Parent;
                        else
                            item.Application = parItem.Application;
                    } while (!item.Application.HasValue);
                }

                // Report items that still have no application after the walk are dropped here.
                var res = filteredItems.Where(w => w.Application.HasValue);
                return res.ToArray();
            };
            var allItems = _navigationItemsReportCache != null ? _navigationItemsReportCache.AddOrGetExisting(NavigationItemsReportCacheKey, loadReportItems) : loadReportItems();

            // Each report item is license-checked on its own and then audience-checked for the
            // current user; there is no Distinct, so an application with several report items
            // appears once per item.
            return allItems.Where(w => filterFn == null || filterFn(w.Application)).Where(w => LicenseCheck.FilterLicensedItems(new List<NavigationItemData>(1) { w }).Any(FilterByAudience)).Select(s => s.Application.GetValueOrDefault()).ToArray();
        }

        /// <summary>
        /// Combines audience members of restricted, licensed, top-level items that have an
        /// application and are not excepted, plus those of every item reachable through their
        /// InheritedFrom chains.
        /// </summary>
        public AudienceInfo GetAggregatedAudienceByNavigationItems(Guid[] exceptApplications = null)
        {
            var allItems = GetNavigationItems().ToDictionary(nav => nav.Id, nav => nav);
            var navigationItems = LicenseCheck.FilterLicensedItems(allItems.Values.Where(w => !w.Audience.Unrestricted && w.Application.HasValue && w.Parent == Guid.Empty).Where(w => exceptApplications == null || !exceptApplications.Contains(w.Application!.Value))).ToArray();

            // uniqueIds is shared across all roots, so an item reached from two roots, or through
            // a cycle of InheritedFrom links, is merged only once.
            var uniqueIds = new HashSet<Guid>();

            var users = new HashSet<Guid>();
            var roles = new HashSet<Guid>();
            var orgUnits = new HashSet<Guid>();
            var locations = new HashSet<Guid>();

            // Null or empty member arrays are skipped, so only present ids reach the sets.
            void MergeAudienceMembers(NavigationItemData nav)
            {
                if (nav.Audience.Users?.Length > 0)
                {
                    users.UnionWith(nav.Audience.Users);
                }

                if (nav.Audience.Roles?.Length > 0)
                {
                    roles.UnionWith(nav.Audience.Roles);
                }

                if (nav.Audience.OrgUnits?.Length > 0)
                {
                    orgUnits.UnionWith(nav.Audience.OrgUnits);
                }

                if (nav.Audience.Locations?.Length > 0)
                {
                    locations.UnionWith(nav.Audience.Locations);
                }
            }

            foreach (var nav in navigationItems)
            {
                if (!uniqueIds.Add(nav.Id))
                {
                    continue;
                }

                MergeAudienceMembers(nav);

                // Breadth-first walk over inherited audiences; an id not in allItems is still
                // marked as visited but contributes nothing.
                var inherited = new Queue<Guid>(nav.Audience.InheritedFrom);
                while (inherited.Count > 0)
                {
                    var next = inherited.Dequeue();
                    // Inherited items come from the whole look-filtered set, with no license or
                    // top-level condition.
                    if (!uniqueIds.Add(next) || !allItems.TryGetValue(next, out var parent))
                    {
                        continue;
                    }

                    MergeAudienceMembers(parent);

                    foreach (var inheritedFrom in parent.Audience.InheritedFrom)
                    {
                        // Ids already waiting in the queue are not enqueued twice.
                        if (!inherited.Contains(inheritedFrom))
                        {
                            inherited.Enqueue(inheritedFrom);
                        }
                    }
                }
            }

            return new AudienceInfo()
            {
                Users = users.ToArray(),
                Roles = roles.ToArray(),
                OrgUnits = orgUnits.ToArray(),
                Locations = locations.ToArray()
            };
        }

        /// <summary>
        /// An item passes only when it is enabled and the audience of the ownership, or of the
        /// profile when no ownership is given, matches it. The workspaces item also passes for an
        /// admin, which is judged by the profile. An item with M42UserRequired also needs non-null
        /// ownership and an M42 profile, so FilterByAudience, which passes no ownership, rejects
        /// such items.
        /// </summary>
        private bool FilterByAudienceEx(NavigationItemData navigationItem, IUserOwnership userOwnershipData = null)
        {
            if (!navigationItem.Enabled)
                return false;

            if (!_audienceManager.CheckAudience(userOwnershipData ?? UserProfile, navigationItem.Audience) &&
                (navigationItem.Id != WorkspacesNavigationId || !UserProfile.IsAdmin))
                return false;

            if (navigationItem.M42UserRequired && (userOwnershipData == null || !UserProfile.IsM42User))
            {
	            return false;
            }
                
            return true;
        }

        private bool FilterByAudience(NavigationItemData navigationItem) => FilterByAudienceEx(navigationItem);

		/// <summary>
		/// Unless the workspace is public or has no ownership, an item must match the workspace
		/// ownership's audience and also the current user's audience.
		/// </summary>
		public NavigationItemBase[] GetRawNavigation(Guid? applicationId = null, bool filterByAudience = true, bool filterByLook = true)
		{
			var navigationItems = GetNavigationItems(filterByLook);

            if (filterByAudience)
            {
                var workspaceOwnership = _workspaceService.GetWorkspaceOwnership();
                var isWorkspacePublic = _workspaceService.IsWorkspacePublic();
                navigationItems =
                    navigationItems.Where(i => (isWorkspacePublic || workspaceOwnership == null || FilterByAudienceEx(i, workspaceOwnership)) && FilterByAudience(i)).ToArray();
            }

			if (applicationId == null)
			{
				return navigationItems.Cast<NavigationItemBase>().ToArray();
			}

			var filteredItems = new List<NavigationItemData>();

            // Items with an application are keyed by it, and the rest by their parent. Example:
            // item 1 has application A and item 2 is a child of 1 without one; the lookup for A
            // yields [2, 1].
            FilterItemsByApplication(filteredItems, navigationItems.GroupBy(it => it.Application ?? it.Parent).ToDictionary(g => g.Key, g => g.ToList()), applicationId.Value);

            navigationItems = filteredItems.ToArray();

            return navigationItems.Cast<NavigationItemBase>().ToArray();
        }

		public NavigationItemBase[] GetNavigation(Guid? applicationId = null, bool onlyEssentials = false)
		{
			// Uses the defaults: audience and look filters on, all applications.
			var navigationItems = GetRawNavigation(applicationId);
			if (navigationItems.Length == 0)
			{
				return Array.Empty<NavigationItemBase>();
			}
			// Kept only for the missing-root log message, which shows items both before and after
			// the visibility filter.
			var itemsBeforeVisibilityCondition = navigationItems;

            // A null Widget also differs from Guid.Empty, so items without any widget count as
            // structures here.
            var structures = navigationItems.Where(i => i.Widget != (Guid?)Guid.Empty).Select(n => n.Id).ToArray();
			if (structures.Length == 0)
			{
				return Array.Empty<NavigationItemBase>();
			}

			var NewLook = UserProfile.IsNewLook();
			// With onlyEssentials, no filters or structure items load, so new-look badges are
			// removed and classic-UI default filters become null.
			var filters = onlyEssentials ? Array.Empty<DataQueryFilterFull>() : DataQueryFilterService.GetFiltersForNavigation(structures, UserProfile.UserId, NewLook);
            // RelativePath joins prefix and template with a slash, for example "tickets" and
            // "{id}" give "tickets/{id}"; an empty template leaves just the prefix.
            var structureItems = onlyEssentials ? Array.Empty<NavigationStructureItem>() : Repository.GetStructures(navigationItems.Select(i => i.Id)).Select(structure => new NavigationStructureItem
			{
				Parent = structure.ParentNavigationItem,
				Name = structure.Name,
				StructureId = structure.Id,
				Title = structure.Name,
				NodeId = structure.Id,
				Widget = structure.WidgetId,
				ImplementationType = structure.ImplementationType,
				StructureImplementationType = structure.StructureImplementationType,
				RelativePath = !string.IsNullOrEmpty(structure.RouteTemplate) ? structure.RoutePrefix + "/" + structure.RouteTemplate : structure.RoutePrefix,
			});
			// The visibility condition runs after filters and structures were fetched for the
			// unfiltered ids.
			navigationItems = Repository.FilterNavItemsByVisibilityCondition(navigationItems);

            // In the new look a badge survives only if its FilterId matches a loaded filter, whose
            // title becomes its tooltip; the classic UI never shows badges. This runs before
            // hidden filters are removed below.
            foreach (var item in navigationItems.Where(i => i.Badge != default))
			{
				if (NewLook)
				{
					var validFilter = Array.Find(filters, f => f.Id == item.Badge.FilterId);
					if (validFilter != null)
					{
						item.Badge.Tooltip = validFilter.Title;
					}
					else
					{
						item.Badge = null;
					}
				}
				else
				{
					item.Badge = null;
				}
			}

			if (NewLook)
			{
                // New-look dashboards get IsEditable from CanBeModified, which may read editors
                // from the repository once per dashboard.
                foreach (var item in navigationItems.Where(IsDashboard))
                {
                    item.IsEditable = CanBeModified(item);
                }
            }

            // Only visible filters marked for navigation are attached to items and accepted as
            // default filters.
            filters = filters.Where(f => !f.Hidden && f.ShowInNavigation).ToArray();

            // OrderBy is stable and GroupBy keeps the source order, so each parent's child list
            // stays sorted by Position; structure items sort as position 0.
            var itemsWithStructureByParent = navigationItems.Union(structureItems).OrderBy(i => (i as NavigationItemInfo)?.Position ?? 0).GroupBy(i => i.Parent).Select(g => g).ToDictionary(g => g.Key, g => g.ToList());

			var items = new List<NavigationItemBase>();
			// Without any item whose parent is Guid.Empty there is no root, so the result is
			// empty.
			if (!itemsWithStructureByParent.TryGetValue(Guid.Empty, out var childItems))
			{
				if (_missingRootErrorsLogged < 2)
				{
					_log.Error($@"There is no Root Navigation Item in Items: 
 {navigationItems.ToJson()}
 Items, before Visibility Condition : 
{itemsBeforeVisibilityCondition.ToJson()}");
					_missingRootErrorsLogged++;
				}

				
				return Array.Empty<NavigationItemBase>();
			}

            // items collects every converted node, nested ones included, so the localization below
            // reaches the whole tree.
            var navigationTree = ToNavigationTree(itemsWithStructureByParent, childItems, filters, items);
			LocalizeNavigationItems(items);

            // The license filter is applied to the root nodes returned by ToNavigationTree.
            return LicenseCheck.FilterLicensedItems(navigationTree).ToArray();
        }

        /// <summary>
        /// Depth-first search of the full navigation tree for itemId. A found item with an empty
        /// Application takes the application of its nearest ancestor that has one. Example: root
        /// with application A, then a child with an empty application, then the target: the target
        /// ends with A.
        /// </summary>
        public NavigationItem CheckAvailableNavigationItem(Guid itemId)
        {
	        var allItems = GetNavigation(null, false);

	        NavigationItem GetNavigationItem(IReadOnlyCollection<NavigationItemBase> items, Guid? appId = null)
	        {
				if (items == null || items.Count == 0)
				{
					return null;
				}

		        foreach (var nav in items)
		        {
			        // Nodes that are not NavigationItem, such as structure items, are skipped
			        // along with their children.
			        if (nav is not NavigationItem navItem) continue;
			        NavigationItem res;
			        if (navItem.Id == itemId)
			        {
				        res = navItem;
			        }
			        else
			        {
						var parentAppId = navItem.Application == Guid.Empty ? appId : navItem.Application;

						res = GetNavigationItem(navItem.Children, parentAppId);
			        }

			        if (res == null)
			        {
				        continue;
			        }

			        if (res.Application == Guid.Empty)
			        {
				        res.Application = appId ?? Guid.Empty;
			        }
					return res;
		        }

		        return null;
	        }

	        return GetNavigationItem(allItems);
        }

        /// <summary>
        /// Recursively gathers every item under id, adding each group's descendants before the
        /// group itself.
        /// </summary>
        private static void FilterItemsByApplication(List<NavigationItemData> res, IReadOnlyDictionary<Guid, List<NavigationItemData>> niByParent, Guid id)
        {
	        if (!niByParent.TryGetValue(id, out var items))
		        return;

            items.ForEach(sl => FilterItemsByApplication(res, niByParent, sl.Id));
	        res.AddRange(items);
        }

		/// <summary>
		/// Finds the attribute by name without regard to case, then the translation for the thread
		/// culture's LCID, then for its parent culture's LCID. An empty translation returns null,
		/// so the caller keeps the original text.
		/// </summary>
		private static string GetLocalizedValue(LocalizationDataAttribute[] localization, string columnName)
		{
			var l = Array.Find(localization, loc => loc.AttributeName.Equals(columnName, StringComparison.InvariantCultureIgnoreCase))?.Translations?.ToList();

			if (l == null)
				return null;

			var currentUserCulture = Thread.CurrentThread.CurrentCulture;

            var value = l.Find(l => l.Lcid == currentUserCulture.LCID) ?? l.Find(l => l.Lcid == currentUserCulture.Parent.LCID);
            var result = value?.Value;
            return result == "" ? null : result;
		}

		private void LocalizeNavigationItems(IReadOnlyCollection<NavigationItemBase> navigationItems)
        {
			if (navigationItems == null || navigationItems.Count == 0)
				return;

			var localization = GetNavigationLocalization();

			if (localization == null)
				return;

            // Non-NavigationItem entries map to null and are skipped; items with no localization
            // entry keep their text.
            foreach (var nav in navigationItems.Select(i => i is NavigationItem item ? item : null))
            {
	            if (nav == null || !localization.TryGetValue(nav.Id, out var locAttributes))
					continue;

	            if (locAttributes == null || locAttributes.Length == 0)
		            continue;

	            // Only Title and Description are localized.
	            nav.Title = GetLocalizedValue(locAttributes, nameof(NavigationItemBase.Title)) ?? nav.Title;
	            nav.Description = GetLocalizedValue(locAttributes, nameof(NavigationItemBase.Description)) ?? nav.Description;
            }
		}

		/// <summary>
		/// Children are converted inside ToTreeItem before their parent's array is added, so
		/// flatNewItems lists deeper levels first.
		/// </summary>
		private NavigationItemBase[] ToNavigationTree(Dictionary<Guid, List<NavigationItemBase>> allItems, IEnumerable<NavigationItemBase> items, DataQueryFilterFull[] filters, List<NavigationItemBase> flatNewItems)
        {
            var newItems = items.Select(i => ToTreeItem(i, allItems, filters, flatNewItems)).ToArray();
            flatNewItems.AddRange(newItems);
            return newItems;
        }

        private NavigationItemBase ToTreeItem(NavigationItemBase baseItem, Dictionary<Guid, List<NavigationItemBase>> allItems, DataQueryFilterFull[] filters, List<NavigationItemBase> flatNewItems)
        {
            // Items other than NavigationItemInfo, such as structure items, are passed through
            // unchanged and get no children.
            if (!(baseItem is NavigationItemInfo navigationItem))
            {
                return baseItem;
            }

            // A classic-UI DefaultFilter is kept only if it matches one of this item's filters,
            // while the new look keeps it as is. An empty DataQuery becomes null, and a null
            // Application becomes Guid.Empty.
            var item = new NavigationItem
            {
                Id = navigationItem.Id,
                Controller = navigationItem.Controller,
                ControllerUrl = navigationItem.ControllerUrl,
                DefaultFilter = UserProfile.IsNewLook() || Array.Exists(filters, f => f.NavigationItem == navigationItem.Id && f.Id == navigationItem.DefaultFilter) ? navigationItem.DefaultFilter : null,
                Name = navigationItem.Name,
                Title = navigationItem.Title,
                Description = navigationItem.Description,
                AvailableInSearch = navigationItem.AvailableInSearch,
                Widget = navigationItem.Widget,
                DataQuery = navigationItem.DataQuery == Guid.Empty ? null : navigationItem.DataQuery,
                Url = navigationItem.Url,
                Icon = navigationItem.Icon,
                ImplementationType = navigationItem.ImplementationType,
                ShowStructureInNavigation = navigationItem.ShowStructureInNavigation,
                ShowNestedNavigationInTabs = navigationItem.ShowNestedNavigationInTabs,
                Badge = navigationItem.Badge,
                Disabled = navigationItem.Disabled,
                OpenInNewWindow = navigationItem.OpenInNewWindow,
                HideLeftSideNavigation = navigationItem.HideLeftSideNavigation,
                Filters = filters.Where(f => f.NavigationItem == navigationItem.Id).ProjectedAs<DataQueryFilterInfo>().ToArray(),
                Children = allItems.TryGetValue(navigationItem.Id, out var nitem) ? ToNavigationTree(allItems, nitem, filters, flatNewItems) : null,
                Application = navigationItem.Application ?? Guid.Empty,
                Owner = navigationItem.Owner,
                IsEditable = navigationItem.IsEditable
            };
            return item;
        }

		public NavigationStructureItem[] StructureItemChildren(Guid widgetId, Guid parentId) => Repository.GetStructureItems(widgetId, parentId);

		/// <summary>
		/// Clears all three cache entries and the workspace cache, so the next read reloads from
		/// the repository.
		/// </summary>
		public void ClearCache()
		{
			_navigationItemsCache?.RemoveEntry(NavigationItemsCacheKey);
			_navigationItemsLocalizationCache?.RemoveEntry(NavigationItemsLocalizationCacheKey);
			_navigationItemsReportCache?.RemoveEntry(NavigationItemsReportCacheKey);
            _workspaceService.ClearCache();
		}

		public void SetEditors(Guid objectId, Guid[] editors)
		{
			var currentEditors = Repository.GetEditors(objectId);

			// Compares as sets after a length check. Example: current [a, a, b] and new [a, b, b]
			// count as the same, so nothing is written.
			var isSameEditors = currentEditors.Length == editors.Length
			                    && new HashSet<Guid>(editors).SetEquals(new HashSet<Guid>(currentEditors));

			if (isSameEditors)
				return;

			// Without permission the change is dropped silently; no exception is thrown.
			if (CanBeModified(objectId, currentEditors))
			{
				Repository.SetEditors(objectId, editors);
			}
		}

        /// <summary>
        /// Looks the item up by ObjectId among the look-filtered items; if none is found the answer
        /// is false.
        /// </summary>
        public bool CanBeModified(Guid objectId, Guid[] currentEditors = null)
        {
	        var navigationItem = GetNavigationItems().FirstOrDefault(n => n.ObjectId == objectId);
	        return CanBeModified(navigationItem, currentEditors);
        }

        /// <summary>
        /// Development mode, admin and owner pass directly. Otherwise the user must fall within a
        /// non-empty editors audience; passing currentEditors avoids a second repository read.
        /// </summary>
        private bool CanBeModified(NavigationItemBase navigationItem, Guid[] currentEditors = null)
        {
            if (navigationItem == null)
                return false;

            if (UserProfile.IsDevelopmentMode || UserProfile.IsAdmin || UserProfile.UserId == navigationItem.Owner)
                return true;
            
            var editors = currentEditors ?? Repository.GetEditors(navigationItem.ObjectId);
            return editors.Length > 0 && _audienceManager.CheckMembersAudience(UserProfile, editors, true);
        }

        /// <summary>
        /// Looks the item up by Id rather than ObjectId and throws PandoraException when editing is
        /// not allowed, including when the item is not found.
        /// </summary>
        private void EnsureCanEdit(Guid itemId)
        {
	        var navigationItem = GetNavigationItems().FirstOrDefault(n => n.Id == itemId);

			if(!CanBeModified(navigationItem))
	            throw new PandoraException(true, "NoUpdatePermissions", "You have no permissions to update navigation item");
        }
        

		public void UpdateNavigationItem(JsonDataRow itemData, string[] allowedColumns)
		{
			// A missing ID column or a null value stops with ArgumentException; a value that does
			// not parse as a Guid makes Guid.Parse throw.
			var idObj = itemData.Row.Table.Columns.Contains("ID") ? itemData.Row["ID"] : null;

			if (idObj == null)
			{
				throw new ArgumentException("Navigation item ID is not defined");
			}

			EnsureCanEdit(Guid.Parse(idObj.ToString()));

			// Only allowedColumns are updated; the cache clear that follows makes the next read
			// reload the edited item.
			_fragmentService.Update(nameof(PDRNavigationItemClassBase), itemData, allowedColumns);

			ClearCache();
		}
	}
}
