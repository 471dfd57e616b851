using System;
using System.Collections.Generic;
using Valnonex.Pandora.Contracts.DataQuery;
using Valnonex.Pandora.Persistence.Contracts.DataContracts;

namespace Valnonex.Pandora.Persistence.Contracts
{
    /// <summary>Runs data definitions (data queries over a schema class) against the database.</summary>
    public interface IDataQueryRuntimeRepository
    {
        /// <summary>One page of rows (one column per query column, named by its key) and the count of all matching rows.</summary>
        DataQueryRequestResult GetData(string className, DataQueryRequestInfoEx requestInfo);

        int GetDataCount(string className, DataQueryRequestInfoEx requestInfo);

        /// <summary>
        /// The rows grouped by the grouping columns, each group with its aggregated value (the function over the
        /// aggregation column, Count of rows without one); uniqueBy counts each of its values once; at most topGroups
        /// groups (0: all), ordered by the sort column when given.
        /// </summary>
        List<DataGroupingResult> GetDataGroups(string className, DataQueryRequestInfoEx requestInfo, DataQueryColumn[] groupingColumns,
            DataQueryColumn aggregationColumn, string aggregationFunction, int topGroups, string currencyCode,
            DataQueryColumn uniqueByColumn, DataQueryColumn sortColumn);

        /// <summary>The IDs of the rows that match the request, the filter groups (all) and the extra condition.</summary>
        Guid[] GetDataIds(string className, DataQueryRequestInfoEx requestInfo, QueryFilterGroup[] filterGroups, string extraWhere);

        /// <summary>
        /// One value per aggregation (function over the column) over the matching rows; with a group-by column
        /// each value of that column counts once (its rows' largest value).
        /// </summary>
        double[] GetAggregatedValues(string className, DataQueryRequestInfoEx requestInfo, (string Function, DataQueryColumn Column)[] aggregations,
            string currencyCode, DataQueryColumn groupByColumn);
    }
}
