/*
 * Names a data query to analyse, with an optional user id and a list of filter ids.
 */
using System;

namespace Valnonex.Pandora.Contracts.DataQuery
{
    public class DataQueryAnalysisInfo
    {
        public Guid DataQuery { get; set; }
        public Guid? User { get; set; }
        public Guid[] Filters { get; set; }
    }
}
