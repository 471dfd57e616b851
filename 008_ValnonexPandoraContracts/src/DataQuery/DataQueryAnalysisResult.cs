/*
 * Reports the outcome of analysing a data query: whether it completed, any error message, the
 * overall timings, and per-column timings held in DataQueryAnalysisResultColumn entries. The
 * timing fields are plain int or long counts, and their unit is not set here.
 */
using System;

namespace Valnonex.Pandora.Contracts.DataQuery
{
    public class DataQueryAnalysisResult
    {
        public bool Completed { get; set; }
        public Guid DataQueryId { get; set; }
        public int KeywordSearchLatency { get; set; }
        public long NoKeywordExecutionTime { get; set; }
        public long ExecutionTime { get; set; }
        public string ErrorMessage { get; set; }
        public DataQueryAnalysisResultColumn[] Columns { get; set; }
    }

    /// <summary>
    /// Holds the latency and execution time measured for one column, identified by its name and
    /// title.
    /// </summary>
    public class DataQueryAnalysisResultColumn
    {
        public string Name { get; set; }
        public string Title { get; set; }
        public int Latency { get; set; }
        public long ExecutionTime { get; set; }
    }
}
