// Stand-in for the application platform: the external full-text search engine.
using System;
using System.Collections.Generic;

namespace Valnonex.Integration.Search.Contracts
{
    public interface IExternalSearchService
    {
        bool IsAvailable { get; }

        /// <summary>
        /// Searches the index page by page from <paramref name="skip"/>; each page of hits goes to
        /// <paramref name="mapHits"/>, which returns the hits it could turn into records, until
        /// <paramref name="pageSize"/> records are found or the hits run out.
        /// </summary>
        ExternalSearchResult<T> Search<T>(string searchText, string[] types, int pageSize,
            Func<IEnumerable<SearchResultItem>, IEnumerable<KeyValuePair<SearchResultItem, T>>> mapHits, int skip);
    }
}
