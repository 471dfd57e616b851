/*
 * Holds a data-query request whose filters, columns and sort order arrive as comma-separated
 * strings. GetFilters, GetColumns and GetOrderBy re-parse their string on every call and return an
 * empty array for null or empty input. Other fields pass through unchanged.
 */
using System;
using System.Linq;
using Valnonex.Persistence.Contracts;

namespace Valnonex.Pandora.Contracts.DataQuery
{
    public class DataQueryRequest
    {
        public Guid? redFilter { get; set; }
        public Guid? yellowFilter { get; set; }
        public Guid? greenFilter { get; set; }
        public int pageSize { get; set; }
        public int page { get; set; }
        public bool totalCounted { get; set; }
        public string orderBy { get; set; }
        public string search { get; set; }
        public string filters { get; set; }
        public DateTime? startDate { get; set; }
        public DateTime? endDate { get; set; }
        public QueryFilterLogicalOperator? filtersOperator { get; set; }
        public string columns { get; set; }
        public bool ForceConsiderParentFilters { get; set; }

        public string EntityTypes { get; set; }

        /// <summary>
        /// Empty entries are dropped, so "g1,,g2" with two Guid texts yields two Guids. Any entry
        /// that is not Guid text throws FormatException from the Guid constructor.
        /// </summary>
        public Guid[] GetFilters()
        {
            return string.IsNullOrEmpty(filters)
                       ? Array.Empty<Guid>()
                       : Array.ConvertAll(filters.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries),
                                          i => new Guid(i));
        }

        /// <summary>
        /// Unlike GetFilters, parts are neither trimmed nor removed when empty: "a,,b" gives three
        /// entries, the middle one empty.
        /// </summary>
        public string[] GetColumns()
        {
            return string.IsNullOrEmpty(columns)
                       ? Array.Empty<string>()
                       : columns.Split(new[] { ',' });
        }

        /// <summary>
        /// Each comma part is trimmed and split on spaces. With more than one word, the last word
        /// is parsed case-insensitively as an OrderType and the text before it becomes the column,
        /// e.g. "Created Date ascending" gives column "Created Date" with Ascending. A single word
        /// such as "Name" defaults to Ascending. A last word that is no OrderType name makes
        /// Enum.Parse throw.
        /// </summary>
        public Order[] GetOrderBy()
        {
            if (string.IsNullOrEmpty(orderBy)) { return Array.Empty<Order>(); }
            return
                orderBy.Split(new[] { ',' })
                       .Select(p => p.Trim())
                       .Select(s => new {s, split = s.Split(' ')})
                       .Select(c => new Order
                               {
                                   Column = c.split.Length > 1
                                                ? c.s.Substring(0, c.s.Length - c.split[c.split.Length - 1].Length).Trim()
                                                : c.split[0],
                                   Type = (c.split.Length > 1)
                                              ? (OrderType)Enum.Parse(typeof(OrderType), c.split[c.split.Length - 1],
                                                                      true)
                                              : OrderType.Ascending
                               }).ToArray();
        }

        /// <summary>
        /// Used when calendar data should be loaded
        /// </summary>
        public bool? ArchivedData { get; set; }
    }
}
