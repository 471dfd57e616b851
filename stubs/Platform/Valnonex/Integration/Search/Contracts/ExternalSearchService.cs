// Stand-in for the application platform: no external search engine runs here, so the service is never available.
using System;
using System.Collections.Generic;

namespace Valnonex.Integration.Search.Contracts
{
    public class ExternalSearchService : IExternalSearchService
    {
        public bool IsAvailable => false;

        public ExternalSearchResult<T> Search<T>(string searchText, string[] types, int pageSize,
            Func<IEnumerable<SearchResultItem>, IEnumerable<KeyValuePair<SearchResultItem, T>>> mapHits, int skip) =>
            throw new InvalidOperationException("No external search engine is available.");
    }
}
