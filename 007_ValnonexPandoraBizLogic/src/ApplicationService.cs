/*
 * Serves the applications a user may see. All applications are loaded from the repository into a
 * one-hour cache, each flagged for Hamlet search, and every read narrows that cached list.
 * GetAvailable keeps only applications whose IDs come from the navigation items the navigation
 * service reports as available, then applies the license check. Get() also adds each result's
 * unified-search navigation item IDs and whether it is the portal application. ClearCache empties
 * both the navigation and application caches, so the next read reloads through GetApplications.
 */
using Valnonex.Common;
using Valnonex.Common.Collections;
using Valnonex.Contracts.Common.Security;
using Valnonex.Pandora.BizLogic.Licensing;
using Valnonex.Pandora.Contracts;
using Valnonex.Pandora.Contracts.Search;
using Valnonex.Pandora.Persistence.Contracts;
using Valnonex.ServiceRepository.Contracts;
using Valnonex.ServiceRepository.Contracts.Settings;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;

namespace Valnonex.Pandora.BizLogic
{
    public class ApplicationService : IApplicationService
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly IApplicationRepository applicationRepository;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly INavigationService navigationService;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly ILicenseCheck licenseCheck;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly IHamletAvailabilityService hamletAvailabilityService;

        private const string CacheKey = "appItemsCache";

        private readonly ICollectionCache<string, ApplicationItem[]> _cache;

        private readonly Guid _sspId;

        public ApplicationService(IApplicationRepository applicationRepository,
            INavigationService navigationService,
            ILicenseCheck licenseCheck,
            IHamletAvailabilityService hamletAvailabilityService,
            ICacheProvider cacheProvider,
            IGlobalConfiguration globalConfiguration)
        {
            this.applicationRepository = applicationRepository;
            this.navigationService = navigationService;
            this.licenseCheck = licenseCheck;
            this.hamletAvailabilityService = hamletAvailabilityService;

            // A single cache key holds the whole application array, which GetApplications rebuilds
            // on the first read after the entry expires.
            _cache = cacheProvider.Create<string, ApplicationItem[]>(TimeSpan.FromHours(1));

            // Portal application ID; Get() compares each application with it to set IsPortal.
            _sspId = globalConfiguration.General.PortalApplication;
        }

        private IEnumerable<ApplicationItem> GetFromCache()
        {
            // On a miss, GetApplications runs and its array is stored under CacheKey; on a hit the
            // stored array is returned without reloading.
            return _cache.AddOrGetExisting(CacheKey, GetApplications);
        }

        public ApplicationItem[] Get()
        {
            // With no user, GetAvailable throws NoPermissions when navigation gives no application
            // IDs. An empty array here can therefore only come from IDs missing from the cache or
            // from the license filter.
            var items = GetAvailable(null, null);

            if (items.Length == 0)
            {
                return items;
            }

            // Navigation is fetched once and reduced to items tied to an application, so each
            // application's loop below scans only this smaller set.
            var unifiedSearchNavigationItems = navigationService.GetRawNavigation(null, false, false)
                .Where(n => n.UnifiedSearchApplication.HasValue)
                .ToArray();

            foreach (var appItem in items)
            {
                // Example: navigation items N1 and N2 pointing at application A and N3 pointing at
                // B give A [N1, N2] and B [N3]; an application with no such items gets an empty
                // array.
                appItem.UnifiedSearchNavigationItems = unifiedSearchNavigationItems
                    .Where(n => n.UnifiedSearchApplication == appItem.Id)
                    .Select(n => n.Id)
                    .ToArray();
            }

            foreach (var appItem in items)
            {
                appItem.IsPortal = appItem.Id == _sspId;
            }

            return items;
        }

        public ApplicationItem Get(Guid id)
        {
            // Searches the full cached list with no navigation or license filtering, and returns
            // null for an unknown ID.
            return GetFromCache().FirstOrDefault(app => app.Id == id);
        }

        public Guid[] GetIds(IUserOwnership user, Func<Guid, bool> filter)
        {
            // Because a user is passed, an empty navigation result yields an empty array here
            // instead of the NoPermissions exception.
            return GetAvailable(user, filter).Select(app => app.Id).ToArray();
        }

        public void ClearCache()
        {
            // Returns before clearing finishes. Navigation is cleared first, then the application
            // cache.
            Task.Run(() =>
            {
                navigationService.ClearCache();
                _cache.Clear();
            });
        }

        private ApplicationItem[] GetApplications()
        {
            var apps = applicationRepository.Get();

            foreach (var app in apps)
            {
                try
                {
                    // If the check fails for one application, only that application is marked as
                    // not Hamlet-enabled, and the rest still load and get cached.
                    app.HamletSearchEnabled = hamletAvailabilityService.IsHamletEnabled(app.Id, app.SearchEngine);
                }
                catch
                {
                    app.HamletSearchEnabled = false;
                }
            }

            return apps;
        }

        private ApplicationItem[] GetAvailable(IUserOwnership user, Func<Guid, bool> filter)
        {
            var applicationIds = navigationService.GetApplicationIdsFromAvailableNavigationItems(filter, user);
            // Only calls without a user throw on an empty result; calls with a user, such as
            // GetIds, fall through and get an empty array.
            if (applicationIds.Length == 0 && user == null)
            {
                throw new PandoraException("NoPermissions", "You do not have sufficient permissions");
            }

            var result = GetFromCache().Where(app => applicationIds.Contains(app.Id));

            // License filtering runs last, so it only sees applications that are both cached and
            // reachable through navigation.
            return licenseCheck.FilterLicensedItems(result).ToArray();
        }
    }
}
