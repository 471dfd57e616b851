/*
 * Declares a global search by text, application, types, order and a nullable session Guid, plus
 * the search settings per application.
 */
using System;

namespace Valnonex.Pandora.Contracts.Search
{
    public interface ISearchService
    {
        SearchResult[] SearchGlobal(String searchedText, Guid applicationId, String[] types, string orderBy, System.Guid? session);

        SearchSettings GetSearchSettings(Guid applicationId);
    }
}
