/*
 * Removes invalid rule-based demands and then creates demands from rules, as one run guarded by a
 * named machine-wide mutex. When another holder has the mutex, Activate logs and skips the run.
 * Otherwise it sets a static flag, which IsAnyInstanceRunning reports while the run lasts.
 */
using System;
using System.Threading;
using Valnonex.Contracts.Common.Services;
using Valnonex.LicenseManager.BizLogic.Helpers;
using talnerex.LicenseManager.BizLogic;
using talnerex.LicenseManager.BizLogic.Common.ServiceContracts;
using talnerex.LicenseManager.BizLogic.Components.Processes;

namespace Valnonex.LicenseManager.BizLogic.Services
{
    public class RuleDemandsService : IRuleDemandsWorker, IWorkerRunningCheck, IActivatable
    {
        public static string GlodalSyncName = @"Global\43DB7736-179F-4eed-92E5-406F40D8D279";

        private static bool _isRunning;

        public void RemoveInvalidRuleDemands()
            => RuleDemandsManager.Instance.RemoveInvalidDemands();

        public void CreateDemandsFromRule()
            => RuleDemandsManager.Instance.CreateDemands();

        public bool IsAnyInstanceRunning()
        {
            return _isRunning;
        }

        public void Activate()
        {
            using (var m = new Mutex(false, GlodalSyncName))
            {
                if (ThreadingHelper.TryEnterMutex(m))
                {
                    try
                    {
                        // The inner catch logs and swallows failures from either step, so Activate
                        // does not throw; the outer finally clears the flag and releases the mutex
                        // whether or not a step failed.
                        try
                        {
                            _isRunning = true;

                            // Invalid demands are removed before new ones are created; if removal
                            // throws, creation is skipped for this run.
                            RemoveInvalidRuleDemands();
                            CreateDemandsFromRule();

                        }
                        catch (Exception ex)
                        {
                            LogHelper.LogError($"Exception occurred: {ex}");
                        }
                    }
                    finally 
                    {
                        _isRunning = false;
                        m.ReleaseMutex();
                    }
                }
                else
                {
                    LogHelper.LogInfo("Rule Demand Processor: Unable to activate process. Another process is already in progress.");
                }
            }
        }
    }
}
