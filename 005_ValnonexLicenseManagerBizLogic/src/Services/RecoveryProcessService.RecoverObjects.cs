namespace Valnonex.LicenseManager.BizLogic.Services
{
    public partial class RecoveryProcessService
    {
        /// <summary>
        /// Runs the recovery steps in order; a failing step is logged and the next one runs.
        /// </summary>
        public void RecoverObjects()
        {
            var context = new ProcessExecutionContext();
            context.Items.Add(RemoveInvalidDemands);
            context.Items.Add(CleanupDeletedDemands);
            context.Items.Add(CleanupDeletedTargets);
            context.Items.Add(CleanupDeletedLicenses);
            context.Items.Add(CleanupDeletedSoftware);
            context.Items.Add(RecalculateStatistics);
            context.Run();
        }
    }
}
