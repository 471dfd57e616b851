/*
 * Turns a data query request into one WHERE clause and runs it over a schema class through the db
 * provider. BuildWhere is the shared step: every public method calls it with a fresh parameter
 * list, which it fills as it adds conditions, and And joins the non-empty ones. GetData adds
 * column selection, ordering and paging, and GetDataIds adds further filter groups and extra SQL.
 * The group and aggregate methods select aliased expressions through Read and group and aggregate
 * the returned rows in memory.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using Valnonex.Common;
using Valnonex.Pandora.BizLogic.DataQuery;
using Valnonex.Pandora.Contracts.DataQuery;
using Valnonex.Pandora.Persistence.Contracts;
using Valnonex.Pandora.Persistence.Contracts.DataContracts;
using Valnonex.Persistence.Contracts;
using Valnonex.Services.Description.Contracts;

namespace Valnonex.Pandora.Persistence
{
    /// <summary>
    /// Runs data definitions through the data layer: one select over the schema class with the query columns
    /// (ASQL expression AS key) and the conditions of the request (stored primary filter, extra filters, search
    /// over the keyword columns, custom and attached filter groups, entity types, related rows), paged and
    /// ordered by the requested columns. Groups and aggregates are computed over the matching rows.
    /// </summary>
    public class DataQueryRuntimeRepository : RepositoryBase, IDataQueryRuntimeRepository
    {
        /// <summary>
        /// Only word characters pass. It guards the entity type and relation names, which are
        /// written into the SQL text rather than passed as parameters.
        /// </summary>
        private static readonly Regex Name = new Regex(@"^\w+$");

        public DataQueryRuntimeRepository(IDbProvider dbProvider) : base(dbProvider)
        {
        }

        public DataQueryRequestResult GetData(string className, DataQueryRequestInfoEx requestInfo)
        {
            var parameters = new List<(string Name, object Value)>();
            string where = BuildWhere(className, requestInfo, parameters);
            // Negative page sizes become 0, and with 0 both Top and Skip are 0. Pages are 1-based
            // and a page below 1 counts as 1; for example, PageSize 20 and Page 3 give Skip 40 and
            // Top 20.
            int pageSize = Math.Max(requestInfo.PageSize, 0);
            DataTable data = DbProvider.GetData(className, ColumnList(RequestedColumns(requestInfo)), new QueryOptions
            {
                WhereExpression = where,
                OrderBy = OrderBy(requestInfo),
                Top = pageSize,
                Skip = pageSize == 0 ? 0 : (Math.Max(requestInfo.Page, 1) - 1) * pageSize,
                Parameters = ToOptions(parameters)
            });
            // A separate count runs only when more rows may exist: the page came back full, or it
            // is not the first page. Example: page 1 of size 20 returning 7 rows gives a total of
            // 7 with no count query, while 20 rows trigger GetRecordCount with the same where and
            // parameters.
            int total = pageSize > 0 && (data.Rows.Count == pageSize || requestInfo.Page > 1)
                ? DbProvider.GetRecordCount(className, where, parameters.ToArray())
                : data.Rows.Count;
            return new DataQueryRequestResult { Data = data, TotalCount = total };
        }

        public int GetDataCount(string className, DataQueryRequestInfoEx requestInfo)
        {
            var parameters = new List<(string Name, object Value)>();
            string where = BuildWhere(className, requestInfo, parameters);
            // Uses the same conditions as GetData, without columns, order or paging.
            return DbProvider.GetRecordCount(className, where, parameters.ToArray());
        }

        public Guid[] GetDataIds(string className, DataQueryRequestInfoEx requestInfo, QueryFilterGroup[] filterGroups, string extraWhere)
        {
            var parameters = new List<(string Name, object Value)>();
            var conditions = new List<string> { BuildWhere(className, requestInfo, parameters) };
            var builder = new QueryFilterSqlBuilder(requestInfo.QueryColumns, "q");
            // A null from Build, used here as the sign of a filter naming an unknown column,
            // aborts with FilterError. The builder's parameters are appended after those
            // BuildWhere added.
            conditions.Add(builder.Build(filterGroups, QueryFilterLogicalOperator.And) ?? throw FilterError());
            parameters.AddRange(builder.Parameters);
            // extraWhere is added as raw SQL. A null or blank value is dropped by And, as is a
            // null where from BuildWhere.
            conditions.Add(extraWhere);
            DataTable ids = DbProvider.GetData(className, "ID AS Id", new QueryOptions { WhereExpression = And(conditions), Parameters = ToOptions(parameters) });
            // Only the ID column is selected, with no paging, so the ID of every matching row is
            // returned.
            return ids.Rows.Cast<DataRow>().Select(r => Stubs.Data.ValueConvert.To<Guid>(r[0])).ToArray();
        }

        public List<DataGroupingResult> GetDataGroups(string className, DataQueryRequestInfoEx requestInfo, DataQueryColumn[] groupingColumns,
            DataQueryColumn aggregationColumn, string aggregationFunction, int topGroups, string currencyCode,
            DataQueryColumn uniqueByColumn, DataQueryColumn sortColumn)
        {
            // per grouping column its value (the stored expression) and display string (the request's column of the same name)
            var select = new List<string>();
            for (int i = 0; i < groupingColumns.Length; i++)
            {
                // Aliases are positional, so G0 and D0 belong to groupingColumns[0]; the grouping
                // columns' names only return as the keys of ColumnValues.
                select.Add($"{groupingColumns[i].Expression} AS [G{i}]");
                select.Add($"{DisplayExpression(requestInfo, groupingColumns[i])} AS [D{i}]");
            }
            // A feeds the aggregate, U collapses rows sharing a value before aggregating, and S
            // orders the groups.
            if (aggregationColumn != null) select.Add($"{aggregationColumn.Expression} AS [A]");
            if (uniqueByColumn != null) select.Add($"{uniqueByColumn.Expression} AS [U]");
            if (sortColumn != null) select.Add($"{sortColumn.Expression} AS [S]");
            // All matching rows are fetched unpaged; grouping happens in memory.
            DataRow[] rows = Read(className, requestInfo, select);

            var groups = rows
                .GroupBy(r => string.Join("\u0001", Enumerable.Range(0, groupingColumns.Length).Select(i => Convert.ToString(r["G" + i], CultureInfo.InvariantCulture))))
                .Select(g => new
                {
                    Rows = g.ToArray(),
                    Result = new DataGroupingResult
                    {
                        ColumnValues = Enumerable.Range(0, groupingColumns.Length).ToDictionary(
                            i => groupingColumns[i].Name,
                            i => Tuple.Create(Value(g.First()["G" + i]), Display(g.First()["D" + i])),
                            StringComparer.OrdinalIgnoreCase),
                        AggregatedValue = Aggregate(aggregationFunction, Unique(g, uniqueByColumn != null).Select(r => aggregationColumn == null ? (object)1 : r["A"]), aggregationColumn == null)
                    }
                });
            // With a sort column, groups go in ascending order of their smallest non-null S value,
            // and a group with none sorts by null, which comes first. Otherwise, when topGroups is
            // set, groups go by aggregate descending so Take keeps the largest. Without either,
            // groups follow first appearance in the rows.
            groups = sortColumn != null
                ? groups.OrderBy(g => g.Rows.Select(r => r["S"]).Where(v => !(v is DBNull)).Min())
                : topGroups > 0 ? groups.OrderByDescending(g => g.Result.AggregatedValue) : groups;
            if (topGroups > 0) groups = groups.Take(topGroups);
            return groups.Select(g => g.Result).ToList();
        }

        public double[] GetAggregatedValues(string className, DataQueryRequestInfoEx requestInfo, (string Function, DataQueryColumn Column)[] aggregations,
            string currencyCode, DataQueryColumn groupByColumn)
        {
            // Aggregation i reads alias A{i}, so one query serves all aggregations.
            var select = aggregations.Select((a, i) => $"{a.Column.Expression} AS [A{i}]").ToList();
            if (groupByColumn != null) select.Add($"{groupByColumn.Expression} AS [G]");
            DataRow[] rows = Read(className, requestInfo, select);
            return aggregations.Select((a, i) =>
            {
                // With a group column, each aggregation first takes the largest non-null value per
                // G group (DBNull when a group has none, which Aggregate then ignores) and applies
                // the function to those maxima. Example: rows (x,5), (x,5), (y,3) with sum give
                // 5+3 = 8, not 13.
                IEnumerable<object> values = groupByColumn == null
                    ? rows.Select(r => r["A" + i])
                    : rows.GroupBy(r => Convert.ToString(r["G"], CultureInfo.InvariantCulture))
                          .Select(g => g.Select(r => r["A" + i]).Where(v => !(v is DBNull)).DefaultIfEmpty(DBNull.Value).Max());
                // countRows is false here, so a null or empty function counts the non-null values.
                return Aggregate(a.Function, values, false);
            }).ToArray();
        }

        /// <summary>
        /// Returns every row matching BuildWhere, unpaged and unordered, with only the given
        /// aliased expressions.
        /// </summary>
        private DataRow[] Read(string className, DataQueryRequestInfoEx requestInfo, IEnumerable<string> select)
        {
            var parameters = new List<(string Name, object Value)>();
            string where = BuildWhere(className, requestInfo, parameters);
            return DbProvider.GetData(className, string.Join(", ", select), new QueryOptions { WhereExpression = where, Parameters = ToOptions(parameters) })
                .Rows.Cast<DataRow>().ToArray();
        }

        /// <summary>
        /// Keeps the first row for each invariant-culture text of U; with uniqueBy false the rows
        /// pass through unchanged.
        /// </summary>
        private static IEnumerable<DataRow> Unique(IEnumerable<DataRow> rows, bool uniqueBy) =>
            uniqueBy ? rows.GroupBy(r => Convert.ToString(r["U"], CultureInfo.InvariantCulture)).Select(g => g.First()) : rows;

        /// <summary>count (of non-null values), sum, min, max, avg (of the numeric values; 0 when there is none).</summary>
        private static double Aggregate(string function, IEnumerable<object> values, bool countRows)
        {
            // null and DBNull values are ignored by every function.
            List<object> present = values.Where(v => v != null && !(v is DBNull)).ToList();
            string name = string.IsNullOrEmpty(function) ? "count" : function.ToLowerInvariant();
            // Count returns the number of non-null values. With countRows set, every function
            // except sum returns that count too.
            if (name == "count" || countRows && name != "sum") return present.Count;
            // Booleans count as 1 or 0; other values go through invariant-culture conversion, so a
            // non-numeric string throws FormatException.
            double[] numbers = present.Select(v => v is bool b ? (b ? 1d : 0d) : Convert.ToDouble(v, CultureInfo.InvariantCulture)).ToArray();
            // With no numeric values the result is 0, decided before the function name is checked.
            if (numbers.Length == 0) return 0;
            switch (name)
            {
                case "sum": return numbers.Sum();
                case "min": return numbers.Min();
                case "max": return numbers.Max();
                case "avg": return numbers.Average();
                default: throw new PandoraException("Invalid aggregation function");
            }
        }

        /// <summary>
        /// DBNull is reported as null in group values.
        /// </summary>
        private static object Value(object value) => value is DBNull ? null : value;

        /// <summary>
        /// Null and DBNull show as empty text and booleans as '1' or '0'; anything else uses
        /// invariant culture, so 2.5 shows as '2.5' under any current culture.
        /// </summary>
        private static string Display(object value) =>
            value is DBNull || value == null ? string.Empty : value is bool b ? (b ? "1" : "0") : Convert.ToString(value, CultureInfo.InvariantCulture);

        /// <summary>
        /// Uses the request column whose key matches the grouping column's name, ignoring case, and
        /// falls back to the stored expression.
        /// </summary>
        private static string DisplayExpression(DataQueryRequestInfoEx requestInfo, DataQueryColumn column) =>
            requestInfo.QueryColumns?.FirstOrDefault(c => string.Equals(c.Key, column.Name, StringComparison.OrdinalIgnoreCase))?.Expression ?? column.Expression;

        /// <summary>The visible query columns the request names (all when it names none), with the ID, the system columns (Sys-) and the helper columns of the named ones (Name_...).</summary>
        private static IEnumerable<QueryColumn> RequestedColumns(DataQueryRequestInfoEx requestInfo)
        {
            // Invisible columns are dropped first, even when the request names them.
            QueryColumn[] columns = (requestInfo.QueryColumns ?? Array.Empty<QueryColumn>()).Where(c => !c.IsInvisible).ToArray();
            if (requestInfo.Columns == null || requestInfo.Columns.Length == 0) return columns;
            // Columns without a key, the Id column and Sys- columns are always kept, and a named
            // column also brings its helper columns. Example: Columns {'Owner'} keeps Owner,
            // Owner_OrderBy and Owner_RelationId, but not OwnerName.
            return columns.Where(c => c.Key == null || string.Equals(c.Key, "Id", StringComparison.OrdinalIgnoreCase) || c.Key.StartsWith("Sys-", StringComparison.OrdinalIgnoreCase)
                                      || requestInfo.Columns.Any(n => string.Equals(c.Key, n, StringComparison.OrdinalIgnoreCase) || c.Key.StartsWith(n + "_", StringComparison.OrdinalIgnoreCase)));
        }

        /// <summary>
        /// Each column becomes 'expression AS [key]', joined with commas.
        /// </summary>
        private static string ColumnList(IEnumerable<QueryColumn> columns) =>
            string.Join(", ", (columns ?? Enumerable.Empty<QueryColumn>()).Select(c => $"{c.Expression} AS [{c.Key}]"));

        /// <summary>The requested order over the columns' expressions (a column's sorting expression when it has one); unknown columns are left out.</summary>
        private static Order[] OrderBy(DataQueryRequestInfoEx requestInfo)
        {
            // A DataGridSortService column whose key starts with the ordered name plus '_' takes
            // precedence over the column itself. Its expression is wrapped in parentheses so a
            // compound expression sorts as one value.
            var columns = requestInfo.QueryColumns ?? Array.Empty<QueryColumn>();
            return (requestInfo.OrderBy ?? Array.Empty<Order>())
                .Select(o => new
                {
                    o,
                    column = columns.FirstOrDefault(c => c.Type == ColumnType.DataGridSortService && c.Key.StartsWith(o.Column + "_", StringComparison.OrdinalIgnoreCase))
                             ?? columns.FirstOrDefault(c => string.Equals(c.Key, o.Column, StringComparison.OrdinalIgnoreCase))
                })
                .Where(x => x.column != null)
                .Select(x => new Order { Column = "(" + x.column.Expression + ")", Type = x.o.Type })
                .ToArray();
        }

        private string BuildWhere(string className, DataQueryRequestInfoEx requestInfo, List<(string Name, object Value)> parameters)
        {
            // The primary filter, additional filter and filter expression are raw SQL; null
            // entries are dropped later by And.
            var conditions = new List<string> { requestInfo.PrimaryFilter, requestInfo.AdditionalFilter, requestInfo.FilterExpression };
            QueryColumn[] columns = requestInfo.QueryColumns ?? Array.Empty<QueryColumn>();

            if (!string.IsNullOrWhiteSpace(requestInfo.Search))
            {
                // Search applies only when some column is marked Keyword. Each keyword column is
                // matched with LIKE against one shared @search parameter; for example, ' abc '
                // becomes '%abc%'.
                string[] keywords = columns.Where(c => c.Keyword).Select(c => "(" + c.Expression + ") LIKE @search").ToArray();
                if (keywords.Length > 0)
                {
                    conditions.Add(string.Join(" OR ", keywords));
                    parameters.Add(("@search", "%" + requestInfo.Search.Trim() + "%"));
                }
            }

            // the parameters the conditions (of the relation's filter expression) name, and the custom filter groups
            if (requestInfo.CustomFilters?.Parameters != null)
            {
                // Leading '@' signs are trimmed and one is added back, so 'x' and '@x' both become
                // '@x'.
                parameters.AddRange(requestInfo.CustomFilters.Parameters.Select(p => ("@" + p.Name.TrimStart('@'), p.Value)));
            }
            // IsEmpty == false also skips the block when CustomFilters is null.
            if (requestInfo.CustomFilters?.IsEmpty == false)
            {
                var builder = new QueryFilterSqlBuilder(columns, "c");
                conditions.Add(builder.Build(requestInfo.CustomFilters) ?? throw FilterError());
                parameters.AddRange(builder.Parameters);
            }

            if (requestInfo.AttachedFilterGroups?.Length > 0)
            {
                var builder = new QueryFilterSqlBuilder(columns, "a");
                // Attached groups are combined with FiltersOperator, or with And when none is
                // given.
                conditions.Add(builder.Build(requestInfo.AttachedFilterGroups, requestInfo.FiltersOperator ?? QueryFilterLogicalOperator.And) ?? throw FilterError());
                parameters.AddRange(builder.Parameters);
            }

            // Type names that are not plain word characters are dropped. The rest become
            // alternatives, for example {'Person','Org'} gives 'UsedInTypePerson IS NOT NULL OR
            // UsedInTypeOrg IS NOT NULL'.
            string[] types = (requestInfo.EntityTypes ?? Array.Empty<string>()).Where(t => Name.IsMatch(t ?? string.Empty)).ToArray();
            if (types.Length > 0) conditions.Add(string.Join(" OR ", types.Select(t => $"UsedInType{t} IS NOT NULL")));

            if (!string.IsNullOrEmpty(requestInfo.RelationBaseClassName) && !string.IsNullOrEmpty(requestInfo.RelationName) && Name.IsMatch(requestInfo.RelationName))
            {
                // Related ids are read through RelationName.ID on the base object RelationBaseId,
                // skipping nulls, then joined with the ids ParseIds returns for AddedRelations.
                // The IN test uses [Expression-ObjectID] when UseObjectId is set, else ID.
                var related = DbProvider.GetData(requestInfo.RelationBaseClassName, $"{requestInfo.RelationName}.ID AS Id", "ID = @relationBase", ("@relationBase", requestInfo.RelationBaseId))
                    .Rows.Cast<DataRow>().Where(r => !(r[0] is DBNull)).Select(r => Stubs.Data.ValueConvert.To<Guid>(r[0]))
                    .Concat(ParseIds(requestInfo.AddedRelations));
                conditions.Add(AsqlHelper.BuildInCondition(requestInfo.UseObjectId ? "[Expression-ObjectID]" : "ID", related));
            }

            return And(conditions);
        }

        private static string And(IEnumerable<string> conditions)
        {
            string[] present = conditions.Where(c => !string.IsNullOrWhiteSpace(c)).ToArray();
            // Each condition is parenthesised so an OR inside one cannot bind across the AND; for
            // example ['a OR b', null, 'c'] gives '(a OR b) AND (c)', and an empty list gives
            // null.
            return present.Length == 0 ? null : string.Join(" AND ", present.Select(c => "(" + c + ")"));
        }

        /// <summary>
        /// Converts the tuples into the provider's parameter objects, keeping their order.
        /// </summary>
        private static FilterExpressionParameter[] ToOptions(IEnumerable<(string Name, object Value)> parameters) =>
            parameters.Select(p => new FilterExpressionParameter { Name = p.Name, Value = p.Value }).ToArray();

        /// <summary>
        /// Raised wherever a filter builder returns null.
        /// </summary>
        private static PandoraException FilterError() =>
            new PandoraException("FilterColumnNotFound", "A filter condition names a column the data query does not have");
    }
}
