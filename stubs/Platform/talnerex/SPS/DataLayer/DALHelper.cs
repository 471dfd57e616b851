// Stand-in for the application platform: builders of data layer conditions.
using System;
using System.Collections.Generic;
using System.Linq;

namespace talnerex.SPS.DataLayer
{
    public static class DALHelper
    {
        /// <summary>"column IN ('id', ...)" (NOT IN when <paramref name="negate"/>); an empty list gives a condition no row (or, negated, every row) meets.</summary>
        public static string BuildInCondition(string column, IEnumerable<Guid> ids, bool negate)
        {
            var list = ids.Distinct().Select(id => "'" + id + "'").ToList();
            if (list.Count == 0) return negate ? "1=1" : "1=0";
            return column + (negate ? " NOT IN (" : " IN (") + string.Join(", ", list) + ")";
        }
    }
}
