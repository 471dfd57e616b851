// Stand-in for the application platform: order (and row window) of a fragment request.
using System.Collections.Generic;
using System.Linq;

namespace talnerex.SPS.DataLayer
{
    /// <summary>
    /// Orders the rows by pairs "Column", "ASC|DESC" (a column without a direction sorts ascending);
    /// count &gt; 0 keeps that many rows from row <c>start</c>.
    /// </summary>
    public class FragmentRequestExtensionOrdered : FragmentRequestExtension
    {
        public FragmentRequestExtensionOrdered(params string[] orderBy) : this(0, 0, orderBy)
        {
        }

        public FragmentRequestExtensionOrdered(int count, int start, params string[] orderBy)
        {
            Count = count;
            Start = start;
            OrderBy = orderBy ?? new string[0];
        }

        public int Count { get; }
        public int Start { get; }
        public string[] OrderBy { get; }

        /// <summary>The ORDER BY list in ASQL.</summary>
        public string ToOrderExpression()
        {
            var parts = new List<string>();
            for (int i = 0; i < OrderBy.Length; i++)
            {
                string column = OrderBy[i];
                string direction = i + 1 < OrderBy.Length && IsDirection(OrderBy[i + 1]) ? OrderBy[++i] : "ASC";
                parts.Add(column + " " + direction.ToUpperInvariant());
            }
            return string.Join(", ", parts);
        }

        private static bool IsDirection(string s) => new[] { "ASC", "DESC" }.Contains((s ?? "").Trim().ToUpperInvariant());
    }
}
