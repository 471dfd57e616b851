/*
 * Runs the overnight processing. It holds a global named mutex and then the reconciliation
 * workflow lock, activates each collected engine in order, and finally runs the reconciliation
 * workflow, reporting progress through a shared NotificationHelper. The static _isRunning flag is
 * true only while the engines and the workflow run, and it is what IsAnyInstanceRunning reports.
 */
namespace Valnonex.LicenseManager.BizLogic.Services
{
  using System;
  using System.Threading;

  using Valnonex.Contracts.Common.Services;
  using Valnonex.Hosting.Contracts;
  using Valnonex.LicenseManager.BizLogic.Helpers;
  using talnerex.LicenseManager.BizLogic.Components.LicenseDemand;

  using talnerex.LicenseManager.BizLogic;
  using talnerex.LicenseManager.BizLogic.Common.DataContracts;
  using talnerex.LicenseManager.BizLogic.Common.ServiceContracts;

  public class LicenseManagerService : ILicenseManagerService, ILicenseManagerWorker, IWorkerRunningCheck, IActivatable
  {
    /// <summary>
    /// The Global\ prefix makes the named mutex visible across sessions on the machine, so
    /// overnight runs are serialised machine-wide.
    /// </summary>
    private const string GlobalSyncName = @"Global\2D5C50B6-57CF-4E8A-B728-A3838B046C69";


    /// <summary>
    /// Static, so every instance in the process reads and writes the same flag.
    /// </summary>
    private static bool _isRunning;

    public void ActivateEngines()
    {
      var engines = OvernightProcessingEngineCollector.CollectEngines();
      
      for (int i = 0; i < engines.Count; i++)
      {
        // Passes the zero-based position and the total count to the progress notification; for
        // example, the third of five engines gives (2, 5, name).
        NotificationHelper.SetActivatingEngineNotificationStatus(i, engines.Count, engines[i].Name);
        // ActivateWorker catches its own exceptions, so a failing engine does not stop the engines
        // after it.
        ActivateWorker(engines[i]);
      }
    }

    public bool IsAnyInstanceRunning()
    {
      return _isRunning;
    }

    private static readonly NotificationHelper NotificationHelper = new NotificationHelper();

    public void Activate()
    {
      
      using (var mutex = new Mutex(false, GlobalSyncName))
      {
        if (!ThreadingHelper.TryEnterMutex(mutex))
        {
          LogHelper.LogInfo("License Manager overnight processing: Unable to activate process. Another process is already in progress.");
          return;          
        }
        NotificationHelper.StartNotifications();
        // The overload releases the mutex itself on every path, before the using block disposes
        // it.
        Activate(mutex);  
      }     
    }

    private void Activate(Mutex mutex)
    {
      ReconciliationWorkflowManager reconciliationWorkflowManager = new ReconciliationWorkflowManager(new ReconciliationParam() {FullScope = true});
      
      // A failed lock ends the activation; the lock stays with its holder.
      if (!reconciliationWorkflowManager.TryLock())
      {
        LogHelper.LogWarning("Cannot get exclusive lock of " + reconciliationWorkflowManager.GetType().Name + ". Activation of " + GetType().Name + " interrupted.");
        mutex.ReleaseMutex();
        return;
      }

      try
      {
        // The flag is set only after the lock is obtained and inside the try block, so the finally
        // block always resets it.
        _isRunning = true;
        ActivateEngines();
        reconciliationWorkflowManager.RunWorkflow();
        LogHelper.LogDebug("License Manager overnight processing: All engines were activated.");
        NotificationHelper.SetProcessingFinishedStatus();
      }
      catch (Exception ex)
      {
        LogHelper.LogError(string.Format("Exception occurred: {0}", ex));
        // Failures from the engines loop, the workflow or the notifications are logged and marked
        // as an error status, not rethrown.
        NotificationHelper.SetErrorStatus();
      }
      
      finally
      {
        _isRunning = false;
        reconciliationWorkflowManager.ReleaseLock();
        mutex.ReleaseMutex();
      }
    }

    private static void ActivateWorker(Type engineType)
    {
      try
      {
        LogHelper.LogInfo(string.Format("License Manager overnight processing: Activating engine '{0}'...", engineType));
        // The engine type is resolved from the container and cast to IActivatable; a failed
        // resolve or cast is caught below, and only its message is logged.
        IActivatable engine = (IActivatable) ContainerFactory.Resolver.Get(engineType);
        engine.Activate();
      }
      catch (Exception ex)
      {       
        LogHelper.LogError(string.Format("License Manager overnight processing: Unable to activate engine '{0}'. Error occurred: {1}", engineType, ex.Message));
      }
    }
  }
}
