// Stand-in for the application platform: the legacy licence-management engine's processing state (the queue of the
// objects to recalculate is the table LCMObjectStateWorkQueue when the seed has it; the reconciliation runs when its lock is held).
using Stubs.Data;
using talnerex.LicenseManager.BizLogic.Common.DataContracts;
using talnerex.LicenseManager.BizLogic.Components.LicenseDemand;

namespace talnerex.LicenseManager.BizLogic.Processing.State
{
    public class ProcessingState
    {
        public Status CurrentStatus { get; private set; }
        public int QueueSize { get; private set; }
        public bool ReconciliationWfRunning { get; private set; }
        public bool ReconciliationWfPostProcessingRunning { get; private set; }
        public bool BatchProcessingRunning { get; private set; }

        public static ProcessingState GetState()
        {
            int queue = SqlDb.TableExists("LCMObjectStateWorkQueue") ? System.Convert.ToInt32(SqlDb.Scalar("SELECT COUNT(*) FROM LCMObjectStateWorkQueue", null)) : 0;
            var probe = new ReconciliationWorkflowManager(new ReconciliationParam());
            bool running = !probe.TryLock();
            probe.ReleaseLock();
            return new ProcessingState
            {
                QueueSize = queue,
                ReconciliationWfRunning = running,
                CurrentStatus = queue > 0 || running ? Status.Processing : Status.WaitingNext,
            };
        }
    }
}
