using System;
using System.Collections.Generic;

namespace Valnonex.Pandora.Persistence.Contracts.DataContracts
{
    /// <summary>One group of a grouped query: the value and display string of each grouping column and the aggregated value.</summary>
    public class DataGroupingResult
    {
        /// <summary>Column name -> (value, display string).</summary>
        public Dictionary<string, Tuple<object, string>> ColumnValues { get; set; } = new Dictionary<string, Tuple<object, string>>(StringComparer.OrdinalIgnoreCase);

        public double AggregatedValue { get; set; }
    }
}
