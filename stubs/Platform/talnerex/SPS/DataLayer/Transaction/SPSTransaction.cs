// Stand-in for the application platform: an explicit data-layer transaction.
using System;
using Stubs.Data;

namespace talnerex.SPS.DataLayer.Transaction
{
    /// <summary>Joins the one SQLite transaction; Commit keeps the work, Dispose without Commit rolls it back.</summary>
    public class SPSTransaction : IDisposable
    {
        private bool _committed;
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

        public void Commit()
        {
            _committed = true;
            End();
        }

        public void Rollback() => End();

        public void Complete() => Commit();

        private void End()
        {
            if (_ended) return;
            _ended = true;
            SqlDb.EndTransaction(_committed);
        }

        public void Dispose() => End();
    }
}
