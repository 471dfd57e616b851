/*
 * Loads one page of rows from a data definition's table for a widget data source. It normalizes
 * filter parameter names and counts all matches. It then selects the ID plus the descriptor's leaf
 * attribute columns, turns the order text and page numbers into QueryOptions, and wraps a copy of
 * the result table in a MinimalEntity.
 */
using System;
using System.Data;
using System.Linq;
using Valnonex.Pandora.Contracts;
using Valnonex.Pandora.Contracts.DataQuery;
using Valnonex.Persistence.Contracts;

namespace Valnonex.Pandora.Persistence
{
    /// <summary>
    /// Rows of a class (data definition) for a data source of a widget: the ID and the descriptor's leaf attributes,
    /// where the filter holds (its @-parameters from the filter parameters), in the order given, one page at a time.
    /// </summary>
    public class DataDefinitionSourceRepository : IDataDefinitionSourceRepository
    {
        private readonly IDbProvider _dbProvider;

        public DataDefinitionSourceRepository(IDbProvider dbProvider)
        {
            _dbProvider = dbProvider;
        }

        public MinimalEntity LoadMinimalEntity(string tableName, string filterTemplate, DataDescriptor descriptor, string orderBy, out int totalCount, int? page = null, int? pageSize = null, QueryFilterParameter[] filterParameters = null)
        {
            // Names without a leading @ get one, e.g. "status" becomes "@status"; a null array
            // means no parameters.
            var parameters = (filterParameters ?? new QueryFilterParameter[0])
                .Select(p => new FilterExpressionParameter { Name = p.Name.StartsWith("@") ? p.Name : "@" + p.Name, Value = p.Value }).ToArray();
            // The count uses the same filter and parameters but no paging, so totalCount is the
            // full number of matches.
            totalCount = _dbProvider.GetRecordCount(tableName, filterTemplate, parameters.Select(p => (p.Name, p.Value)).ToArray());
            // Only children with no children of their own and names not starting with $ become
            // columns. Duplicates are dropped ignoring case, so a child named "id" doesn't repeat
            // ID.
            var columns = new[] { "ID" }.Concat((descriptor?.Children ?? new DataDescriptor[0]).Where(c => c.Children == null && !c.Name.StartsWith("$")).Select(c => c.Name))
                .Distinct(StringComparer.OrdinalIgnoreCase);
            // "Name desc, Created" gives Name descending then Created ascending. Page is
            // zero-based, so page 2 with pageSize 20 skips 40 rows; without both values nothing is
            // skipped.
            var options = new QueryOptions
            {
                WhereExpression = filterTemplate,
                Parameters = parameters,
                OrderBy = string.IsNullOrWhiteSpace(orderBy) ? null : orderBy.Split(',').Select(o => o.Trim().Split(' ')).Select(o => new Order
                {
                    Column = o[0],
                    Type = o.Length > 1 && o[1].StartsWith("desc", StringComparison.OrdinalIgnoreCase) ? OrderType.Descending : OrderType.Ascending,
                }).ToArray(),
                Top = pageSize ?? 0,
                Skip = page.HasValue && pageSize.HasValue ? page.Value * pageSize.Value : 0,
            };
            // A DataTable can belong to only one DataSet, so the copy can be added to the new
            // DataSet whatever the provider's table belongs to.
            var table = _dbProvider.GetData(tableName, string.Join(", ", columns), options).Copy();
            table.TableName = tableName;
            var data = new DataSet();
            data.Tables.Add(table);
            return new MinimalEntity(null, descriptor) { Data = data };
        }
    }
}
