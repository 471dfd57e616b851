/*
 * Declares data query filter handling. It reads filters for navigation items per user, one filter
 * by id, and query groups for several filter ids in a dictionary keyed by id. It also reads a
 * user's filters per query and view, and offers create, update, remove and a cache clear.
 */
using System;
using System.Collections.Generic;

namespace Valnonex.Pandora.Contracts.DataQuery.Filter
{
    public interface IDataQueryFilterService
    {
        DataQueryFilterFull[] GetFiltersForNavigation(Guid[] navigationItems, Guid userId, bool newLook);

        DataQueryFilterFull GetFilter(Guid filterId);

        Dictionary<Guid, QueryFilterGroup[]> GetFilterQueryGroups(Guid[] filterIds, DataQueryRequestInfo dataQueryRequest);

        DataQueryFilterInfo[] GetUserFilters(Guid dataQueryId, Guid datasetViewId);

        Guid CreateFilter(DataQueryFilterCreate filter);

        void UpdateFilter(DataQueryFilterUpdate filter);

        void RemoveFilter(Guid filterId);

        void ClearFiltersCache();
    }
}
