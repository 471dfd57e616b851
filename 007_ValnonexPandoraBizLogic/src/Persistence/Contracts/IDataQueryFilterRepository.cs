using System;
using System.Collections.Generic;
using Valnonex.Pandora.Contracts.DataQuery;
using Valnonex.Pandora.Contracts.DataQuery.Filter;
using Valnonex.Pandora.Contracts.Internationalization;
using Valnonex.Pandora.Persistence.Contracts.DataContracts;

namespace Valnonex.Pandora.Persistence.Contracts
{
    /// <summary>Stored data query filters (PDRDataQueryFilterType; the condition in PDRDataQueryClassFilter).</summary>
    public interface IDataQueryFilterRepository
    {
        /// <summary>The filter with the ID (null when there is none).</summary>
        DataQueryFilterData GetFilter(Guid filterId);

        /// <summary>The filters matching every criterion the request sets.</summary>
        DataQueryFilterData[] GetFilters(DataQueryFilterRequest request);

        /// <summary>Stores a new filter; returns its ID. With unrestricted, its audience is open to everyone.</summary>
        Guid AddFilter(DataQueryFilterFull filter, bool unrestricted);

        void UpdateFilter(DataQueryFilterUpdate filter);

        void RemoveFilter(Guid filterId);

        /// <summary>The translations of the filters' names and descriptions, keyed by filter ID.</summary>
        Dictionary<Guid, LocalizationDataAttribute[]> GetSchemaLocalization(Guid[] filterIds);

        /// <summary>Restricts the audience of the filter object to its owner.</summary>
        void SetSelfAudience(Guid filterObjectId, Guid owner);
    }
}
