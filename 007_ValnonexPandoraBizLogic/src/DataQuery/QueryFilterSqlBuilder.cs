/*
 * Recurses from a list of filter groups into each group's conditions and inner groups. Each
 * condition is written from its column, operator and values, and the parts are joined with AND or
 * OR. The constructor fixes the mode: with a column predicate, values become literals and columns
 * become bracketed keys; without one, values are appended to Parameters and columns become their
 * expressions. A null part makes every enclosing Build return null. Parameters keep growing over
 * Build calls on one instance, so names go on counting.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Valnonex.Pandora.Contracts.DataQuery;
using Valnonex.Persistence.Contracts;
using Valnonex.Services.Description.Contracts;

namespace Valnonex.Pandora.BizLogic.DataQuery
{
    /// <summary>
    /// Writes filter groups (conditions on query columns, named by their keys) as one condition: ASQL over the
    /// columns' expressions with @-parameters for the data layer, or a DataTable.Select filter over the columns
    /// of a result table with literal values. <see cref="Build(QueryFilterGroup)"/> returns null when a condition
    /// cannot be written (an unknown column; an expression condition in a DataTable filter).
    /// </summary>
    public class QueryFilterSqlBuilder
    {
        /// <summary>
        /// Keys compare case-insensitively; a null key is dropped, and for a repeated key the first
        /// column is kept.
        /// </summary>
        private readonly Dictionary<string, QueryColumn> _columns;
        private readonly Func<string, bool> _resultColumnExists;
        private readonly string _parameterPrefix;

        /// <summary>For the data layer: ASQL with parameters named @{prefix}0, @{prefix}1, ...</summary>
        public QueryFilterSqlBuilder(IEnumerable<QueryColumn> columns, string parameterPrefix = "f")
            : this(columns, (Func<string, bool>)null)
        {
            _parameterPrefix = parameterPrefix;
        }

        /// <summary>For DataTable.Select over a result table that has the columns the predicate accepts.</summary>
        public QueryFilterSqlBuilder(IEnumerable<QueryColumn> columns, Func<string, bool> resultColumnExists)
        {
            _columns = new Dictionary<string, QueryColumn>(StringComparer.OrdinalIgnoreCase);
            foreach (QueryColumn column in columns ?? Enumerable.Empty<QueryColumn>())
                if (column.Key != null && !_columns.ContainsKey(column.Key)) _columns.Add(column.Key, column);
            _resultColumnExists = resultColumnExists;
        }

        private bool ForDataTable => _resultColumnExists != null;

        /// <summary>The parameters the ASQL conditions name.</summary>
        public List<(string Name, object Value)> Parameters { get; } = new List<(string Name, object Value)>();

        /// <summary>
        /// Null and empty groups are skipped and the rest are wrapped and joined: groups A and B
        /// with Or give (A) OR (B). No groups leaves an empty string rather than null.
        /// </summary>
        public string Build(IEnumerable<QueryFilterGroup> groups, QueryFilterLogicalOperator logicalOperator)
        {
            var parts = new List<string>();
            foreach (QueryFilterGroup group in groups ?? Enumerable.Empty<QueryFilterGroup>())
            {
                if (group == null || group.IsEmpty) continue;
                string part = Build(group);
                if (part == null) return null;
                parts.Add("(" + part + ")");
            }
            return parts.Count == 0 ? string.Empty : string.Join(Join(logicalOperator), parts);
        }

        /// <summary>
        /// Conditions come first, then non-empty inner groups in brackets, all joined with the
        /// group's own operator; a group with neither gives an empty string.
        /// </summary>
        public string Build(QueryFilterGroup group)
        {
            var parts = new List<string>();
            foreach (QueryFilterCondition condition in group.Conditions ?? Array.Empty<QueryFilterCondition>())
            {
                string part = Build(condition);
                if (part == null) return null;
                parts.Add(part);
            }
            foreach (QueryFilterGroup inner in (group.Groups ?? Array.Empty<QueryFilterGroup>()).Where(g => !g.IsEmpty))
            {
                string part = Build(inner);
                if (part == null) return null;
                parts.Add("(" + part + ")");
            }
            return string.Join(Join(group.LogicalOperator), parts);
        }

        private static string Join(QueryFilterLogicalOperator logicalOperator) => logicalOperator == QueryFilterLogicalOperator.Or ? " OR " : " AND ";

        private string Build(QueryFilterCondition condition)
        {
            // A null value array counts as empty; most operators use only its first entry, which
            // is then null.
            string[] values = condition.Value ?? Array.Empty<string>();
            // An expression condition is the first value, taken as written ASQL in brackets. It
            // has no DataTable form, and without a value it cannot be written.
            if (condition.IsExpression)
                return ForDataTable || values.Length == 0 ? null : "(" + values[0] + ")";

            // The property names a query column by key; no match makes the condition, and so the
            // whole filter, null.
            if (!_columns.TryGetValue(condition.Property ?? string.Empty, out QueryColumn column)) return null;
            string expr;
            if (ForDataTable)
            {
                if (!_resultColumnExists(column.Key)) return null;
                // In a DataTable filter, ] inside brackets is escaped with a backslash: key a]b
                // becomes [a\]b].
                expr = "[" + column.Key.Replace("]", "\\]") + "]";
            }
            else expr = "(" + column.Expression + ")";

            string first = values.FirstOrDefault();
            // DenyWildcard turns the wildcard operators into plain equality and inequality on the
            // typed value.
            bool literal = condition.DenyWildcard;
            switch (condition.Operator)
            {
                case QueryFilterOperator.Equals:
                    // Several values become IN and one value becomes =. On a fresh ASQL builder,
                    // an Int column with values 1 and 2 gives (Expression) IN (@f0, @f1) with
                    // parameters 1.0 and 2.0.
                    return values.Length > 1 ? expr + " IN (" + string.Join(", ", values.Select(v => Value(column, v))) + ")" : expr + " = " + Value(column, first);
                case QueryFilterOperator.NonEquals: return expr + " <> " + Value(column, first);
                case QueryFilterOperator.LowerThan: return expr + " < " + Value(column, first);
                case QueryFilterOperator.LowerThanOrEquals: return expr + " <= " + Value(column, first);
                case QueryFilterOperator.GreaterThan: return expr + " > " + Value(column, first);
                case QueryFilterOperator.GreaterThanOrEquals: return expr + " >= " + Value(column, first);
                case QueryFilterOperator.In: return expr + " IN (" + string.Join(", ", values.Select(v => Value(column, v))) + ")";
                case QueryFilterOperator.NotIn: return expr + " NOT IN (" + string.Join(", ", values.Select(v => Value(column, v))) + ")";
                case QueryFilterOperator.Contains:
                // The upper-case and mixed-case operator names share each case. The value is
                // matched literally: in a DataTable filter, 50% becomes LIKE '%50[%]%'.
                case QueryFilterOperator.CONTAINS: return expr + " LIKE " + Like("%", first, "%");
                case QueryFilterOperator.NotContains: return expr + " NOT LIKE " + Like("%", first, "%");
                case QueryFilterOperator.StartsWith:
                case QueryFilterOperator.STARTS_WITH: return expr + " LIKE " + Like("", first, "%");
                case QueryFilterOperator.EndsWith:
                case QueryFilterOperator.ENDS_WITH: return expr + " LIKE " + Like("%", first, "");
                case QueryFilterOperator.Wildcard:
                case QueryFilterOperator.LIKE:
                    // Without DenyWildcard the value is a user pattern, so a*b becomes LIKE 'a%b'
                    // in a DataTable filter.
                    return literal ? expr + " = " + Value(column, first) : expr + " LIKE " + Pattern(first);
                case QueryFilterOperator.ExcludesWildcard:
                    return literal ? expr + " <> " + Value(column, first) : expr + " NOT LIKE " + Pattern(first);
                case QueryFilterOperator.Between:
                case QueryFilterOperator.BetweenFlexDate:
                    return Between(expr, column, values);
                // When both bounds are empty, Between gives 1 = 1, so NotBetween matches no row.
                case QueryFilterOperator.NotBetween: return "NOT (" + Between(expr, column, values) + ")";
                case QueryFilterOperator.IsNull: return expr + " IS NULL";
                case QueryFilterOperator.IsNotNull: return expr + " IS NOT NULL";
                // For text-like columns, empty text counts as empty as well as NULL; other types
                // test NULL only.
                case QueryFilterOperator.IsEmpty: return IsText(column) ? "(" + expr + " IS NULL OR " + expr + " = '')" : expr + " IS NULL";
                case QueryFilterOperator.IsNotEmpty: return IsText(column) ? "(" + expr + " IS NOT NULL AND " + expr + " <> '')" : expr + " IS NOT NULL";
                case QueryFilterOperator.ContainsAnyWord: return Words(expr, first, " OR ");
                case QueryFilterOperator.ContainsAllWords: return Words(expr, first, " AND ");
                // The negated word forms wrap the whole OR or AND group, so DoesNotContainAllWords
                // passes a row that lacks any one word.
                case QueryFilterOperator.DoesNotContainAnyWord: return "NOT " + Words(expr, first, " OR ");
                case QueryFilterOperator.DoesNotContainAllWords: return "NOT " + Words(expr, first, " AND ");
                // An operator not listed yields null, which makes the whole filter null.
                default: return null;
            }
        }

        private string Between(string expr, QueryColumn column, string[] values)
        {
            // Missing or empty bounds are left open: from 5 alone on a number column gives ([col]
            // >= 5) in a DataTable filter.
            string from = values.ElementAtOrDefault(0), to = values.ElementAtOrDefault(1);
            var parts = new List<string>();
            if (!string.IsNullOrEmpty(from)) parts.Add(expr + " >= " + Value(column, from));
            if (!string.IsNullOrEmpty(to)) parts.Add(expr + " <= " + Value(column, to));
            return parts.Count == 0 ? "1 = 1" : "(" + string.Join(" AND ", parts) + ")";
        }

        private string Words(string expr, string value, string join)
        {
            // Words split on spaces and tabs, so 'red  blue' gives two LIKE tests; no words gives
            // (1 = 1).
            string[] words = (value ?? string.Empty).Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
            return words.Length == 0 ? "(1 = 1)" : "(" + string.Join(join, words.Select(w => expr + " LIKE " + Like("%", w, "%"))) + ")";
        }

        /// <summary>
        /// Undefined is treated as text, so IsEmpty on it also tests for ''.
        /// </summary>
        private static bool IsText(QueryColumn column) => column.Type == ColumnType.String || column.Type == ColumnType.Text || column.Type == ColumnType.LongText || column.Type == ColumnType.Undefined;

        /// <summary>A LIKE pattern matching the value literally between the given wildcards.</summary>
        private string Like(string before, string value, string after)
        {
            value = value ?? string.Empty;
            // DataTable filters take [x] as the literal x; SQLite's LIKE has no escapes without ESCAPE, so its wildcards stay
            if (ForDataTable) value = string.Concat(value.Select(c => c == '*' || c == '%' || c == '[' || c == ']' ? "[" + c + "]" : c.ToString()));
            // The wildcards are added after escaping, so they stay active while the value's own
            // characters match literally.
            return Text(before + value + after);
        }

        /// <summary>A user pattern: * and % for any text, ? for one character (DataTable filters know * and % only).</summary>
        private string Pattern(string value)
        {
            // * means the same as %. ? becomes _ only in ASQL, so in a DataTable filter it stays a
            // plain character.
            value = (value ?? string.Empty).Replace('*', '%');
            return Text(ForDataTable ? value : value.Replace('?', '_'));
        }

        private string Text(string value)
        {
            // DataTable text is quoted with its quotes doubled; ASQL text becomes the next
            // parameter, so the third one with prefix f is @f2.
            if (ForDataTable) return "'" + value.Replace("'", "''") + "'";
            string name = "@" + _parameterPrefix + Parameters.Count;
            Parameters.Add((name, value));
            return name;
        }

        /// <summary>The value typed after the column (numbers, flags, dates, IDs), as a parameter or a literal.</summary>
        private string Value(QueryColumn column, string value)
        {
            // The parameter gets the typed value itself, so the data layer sees a double, bool,
            // DateTime or Guid rather than the string.
            object typed = Typed(column.Type, value);
            if (!ForDataTable)
            {
                string name = "@" + _parameterPrefix + Parameters.Count;
                Parameters.Add((name, typed));
                return name;
            }

            // Literal forms for the DataTable parser: numbers round-trip with invariant culture,
            // dates are written as #MM/dd/yyyy HH:mm:ss#, and Guids and unparsed text are quoted
            // with their quotes doubled.
            switch (typed)
            {
                case null: return "NULL";
                case bool b: return b ? "true" : "false";
                case double d: return d.ToString("R", CultureInfo.InvariantCulture);
                case DateTime t: return "#" + t.ToString("MM/dd/yyyy HH:mm:ss", CultureInfo.InvariantCulture) + "#";
                default: return "'" + Convert.ToString(typed, CultureInfo.InvariantCulture).Replace("'", "''") + "'";
            }
        }

        /// <summary>
        /// Every numeric type, Int included, parses as double; text that does not parse is returned
        /// unchanged and later quoted. Boolean never fails: only 1, or true in any case, is true,
        /// so yes gives false. A null value stays null and is written as NULL or as a null
        /// parameter.
        /// </summary>
        private static object Typed(ColumnType type, string value)
        {
            if (value == null) return null;
            switch (type)
            {
                case ColumnType.Int:
                case ColumnType.Number:
                case ColumnType.Decimal:
                case ColumnType.Double:
                    return double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out double d) ? (object)d : value;
                case ColumnType.Boolean:
                    return value == "1" || value.Equals("true", StringComparison.OrdinalIgnoreCase);
                case ColumnType.Date:
                    return DateTime.TryParse(value, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind, out DateTime t) ? (object)t : value;
                case ColumnType.ObjectId:
                    return Guid.TryParse(value, out Guid g) ? (object)g : value;
                default:
                    return value;
            }
        }
    }
}
