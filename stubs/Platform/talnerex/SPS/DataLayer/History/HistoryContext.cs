// Stand-in for the application platform: who and what a transaction's changes are recorded for.
using System;

namespace talnerex.SPS.DataLayer.History
{
    /// <summary>History data of a transaction scope (the stand-in keeps no history; the values are kept here only).</summary>
    public class HistoryContext
    {
        public HistoryContext(Guid transactionId, Guid contextId, string source)
        {
            TransactionId = transactionId;
            ContextId = contextId;
            Source = source;
        }

        public Guid TransactionId { get; }
        public Guid ContextId { get; }
        public string Source { get; }
    }
}
