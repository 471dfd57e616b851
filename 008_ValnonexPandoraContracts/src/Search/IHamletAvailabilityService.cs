/*
 * Declares an enabled check per application id, with an overload that also takes a
 * SearchEngineType.
 */
using System;

namespace Valnonex.Pandora.Contracts.Search
{
    public interface IHamletAvailabilityService
    {
        bool IsHamletEnabled(Guid applicationId);
        bool IsHamletEnabled(Guid applicationId, SearchEngineType appSearchEngineType);
    }
}
