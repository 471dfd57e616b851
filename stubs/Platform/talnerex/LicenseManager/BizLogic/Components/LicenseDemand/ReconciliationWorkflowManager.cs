// Stand-in for the application platform: the legacy licence-management engine: the reconciliation workflow (its work is not here; each step is recorded).
using talnerex.LicenseManager.BizLogic.Common.DataContracts;

namespace talnerex.LicenseManager.BizLogic.Components.LicenseDemand
{
    public class ReconciliationWorkflowManager
    {
        private static readonly object Gate = new object();
        private static ReconciliationWorkflowManager _lockHolder;
        private readonly ReconciliationParam _param;

        public ReconciliationWorkflowManager(ReconciliationParam param)
        {
            _param = param;
        }

        /// <summary>The exclusive lock of the reconciliation: one holder at a time.</summary>
        public bool TryLock()
        {
            lock (Gate)
            {
                if (_lockHolder != null && _lockHolder != this)
                    return false;
                _lockHolder = this;
                return true;
            }
        }

        /// <summary>Releases the lock when this manager holds it.</summary>
        public void ReleaseLock()
        {
            lock (Gate)
            {
                if (_lockHolder == this)
                    _lockHolder = null;
            }
        }

        public void RunWorkflow() => EngineCalls.Record("ReconciliationWorkflowManager.RunWorkflow(FullScope=" + _param.FullScope + ")");

        public void SetUnknownProcessingStateForAllProcessed() => EngineCalls.Record("ReconciliationWorkflowManager.SetUnknownProcessingStateForAllProcessed");
    }
}
