// Stand-in for the application platform: an explicit data-layer transaction.
using System;
using Stubs.Data;

namespace talnerex.SPS.DataLayer.Transaction
{
    /// <summary>
    /// Joins the one SQLite transaction; Commit, and Dispose without Rollback, keep the work (the modules' callers end their
    /// transactions so) unless a data-layer operation within it failed; Rollback drops it.
    /// </summary>
    public class SPSTransaction : IDisposable
    {
        private bool _rolledBack;
        private bool _ended;

        public SPSTransaction()
        {
            SqlDb.BeginTransaction();
        }

        private SPSTransaction(bool ambient)
        {
            _ended = true;
        }

        /// <summary>The running transaction (a handle that neither commits nor ends it), or null outside one.</summary>
        public static SPSTransaction Current => SqlDb.InTransaction ? new SPSTransaction(true) : null;

        public void Commit() => End();

        public void Rollback()
        {
            _rolledBack = true;
            End();
        }

        public void Complete() => Commit();

        private void End()
        {
            if (_ended) return;
            _ended = true;
            SqlDb.EndTransaction(!_rolledBack);
        }

        public void Dispose() => End();
    }
}
