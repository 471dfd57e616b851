/*
 * Serves navigation items, optionally for one application, and answers related questions. These
 * cover which applications have available items or report items, the aggregated audience, the
 * children of structure items, and whether given editors may change an item.
 */
using System;
using Valnonex.Contracts.Common.Security;

namespace Valnonex.Pandora.Contracts
{
    public interface INavigationService
    {
        NavigationItemBase[] GetNavigation(Guid? applicationId = null, bool onlyEssentials = false);
        AudienceInfo GetAggregatedAudienceByNavigationItems(Guid[] exceptApplications = null);
        /// <summary>
        /// Both filters default to true. Passing false returns items that filtering by audience or
        /// by look would leave out.
        /// </summary>
        NavigationItemBase[] GetRawNavigation(Guid? applicationId = null, bool filterByAudience = true, bool filterByLook = true);
        Guid[] GetApplicationIdsFromAvailableNavigationItems(Func<Guid, bool> filterFn = null, IUserOwnership userOwnershipData = null);
        Guid[] GetApplicationIdsContainsReportsNavigationItem(Func<Guid?, bool> applicationPredicate = null);
        NavigationStructureItem[] StructureItemChildren(Guid widgetId, Guid parentId);
        NavigationItem CheckAvailableNavigationItem(Guid itemId);
        void ClearCache();
        void SetEditors(Guid objectId, Guid[] editors);
        bool CanBeModified(Guid objectId, Guid[] editors = null);
        void UpdateNavigationItem(Generic.JsonDataRow itemData, string[] allowedColumns);
    }
}
