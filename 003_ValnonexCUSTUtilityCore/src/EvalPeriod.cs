/*
 * Pairs a day count with a label built from it, and the nested list lets callers add periods by
 * day count alone.
 */
namespace Valnonex.CUSTUtility.Core
{
    using System.Collections.Generic;

    internal class EvalPeriod
    {
        public int Days { get; }
        public string String { get; }
        public int StringLength { get; }

        public EvalPeriod(int days)
        {
            this.Days = days;
            // For 30 days the label is "Eval30", so StringLength is 6.
            this.String = "Eval" + days.ToString();
            this.StringLength = this.String.Length;
        }

        #region List
        public class List : List<EvalPeriod>
        {
            /// <summary>
            /// Builds the period from the day count, then stores it through the base list's Add.
            /// </summary>
            public new void Add(int days) => Add(new EvalPeriod(days));

            public List():base()
            {
            }
        }
        #endregion
    }
}
