/*
 * Carries a filter expression, an optional data query id and a concurrent map of personalization
 * filters keyed by Guid. As a record with public fields, equality compares these fields, and the
 * dictionary is compared by reference.
 */
using System;
using System.Collections.Concurrent;

namespace Valnonex.Pandora.Contracts.ContentWidget;

public record SourceFilter
{
    public string FilterExpression;
    public Guid? DataQueryId;
    public ConcurrentDictionary<Guid, string> PersonalizationFilters;

    /// <summary>
    /// Chains to the full constructor with a new empty dictionary, so PersonalizationFilters is not
    /// null on this path.
    /// </summary>
    public SourceFilter(string filterExpression, Guid? dataQueryId)
        : this(filterExpression, dataQueryId, new ConcurrentDictionary<Guid, string>())
    {
        FilterExpression = filterExpression;
        DataQueryId = dataQueryId;
    }

    /// <summary>
    /// Keeps the passed dictionary instance, so holders of that instance see each other's changes.
    /// </summary>
    public SourceFilter(string filterExpression, Guid? dataQueryId, ConcurrentDictionary<Guid, string> personalizationFilters)
    {
        FilterExpression = filterExpression;
        DataQueryId = dataQueryId;
        PersonalizationFilters = personalizationFilters;
    }
}
