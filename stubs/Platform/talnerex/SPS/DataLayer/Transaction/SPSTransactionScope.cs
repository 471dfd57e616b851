// Stand-in for the application platform: a transaction scope over the data layer.
using System;
using Stubs.Data;

namespace talnerex.SPS.DataLayer.Transaction
{
    /// <summary>
    /// One SQLite transaction: nested scopes join the outermost one (RequiresNew joins too: the stand-in
    /// has one connection); the outermost commits on Dispose when every scope called <see cref="Complete"/>,
    /// else everything rolls back. Suppress takes no part.
    /// </summary>
    public class SPSTransactionScope : IDisposable
    {
        private readonly bool _enlisted;
        private bool _completed;
        private bool _disposed;

        public SPSTransactionScope() : this(SPSTransactionScopeOption.Required)
        {
        }

        public SPSTransactionScope(SPSTransactionScopeOption option) : this(option, null)
        {
        }

        public SPSTransactionScope(SPSTransactionScopeOption option, SPSTransactionOptions options)
        {
            if (option == SPSTransactionScopeOption.Suppress) return;
            SqlDb.BeginTransaction();
            _enlisted = true;
        }

        /// <summary>A scope with history context (who/what changed): recorded nowhere by the stand-in.</summary>
        public SPSTransactionScope(History.HistoryContext historyContext) : this(SPSTransactionScopeOption.Required)
        {
        }

        /// <summary>Whether the scope's changes leave no history; the stand-in keeps no history, so it only holds the flag.</summary>
        public bool DisableHistory { get; set; }

        public void Complete() => _completed = true;

        public void Dispose()
        {
            if (_disposed) return;
            _disposed = true;
            if (_enlisted) SqlDb.EndTransaction(_completed);
        }
    }
}
