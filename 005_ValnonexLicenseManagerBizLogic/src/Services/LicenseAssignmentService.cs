/*
 * Runs classification of unclassified licences under a named mutex, so only one run happens at a
 * time; Activate simply starts the same run. A run that cannot take the mutex only logs an info
 * message. A failure inside classification is logged instead of being rethrown.
 */
namespace Valnonex.LicenseManager.BizLogic.Services
{
  using System;
  using System.Threading;
  using Valnonex.Contracts.Common.Services;
  using Valnonex.LicenseManager.BizLogic.Helpers;
  using talnerex.LicenseManager.BizLogic;
  using talnerex.LicenseManager.BizLogic.Common.ServiceContracts;
  using talnerex.LicenseManager.BizLogic.Components.License;

  public class LicenseAssignmentService : ILicenseAssignmentWorker, IActivatable
  {
    public void AssignLicensesToSoftware()
    {
      // The named mutex is the licence assignment's own; when it is already held, this run is
      // skipped and logged rather than waiting.
      using (var mutex = new Mutex(false, Constants.LicenseAssignmentGlobalSyncName))
      {
        if (ThreadingHelper.TryEnterMutex(mutex))
        {
          try
          {
          LicenseClassification.Instance.ProcessUnclassifiedLicenses();
        }
          catch (Exception ex)
          {
            LogHelper.LogError(string.Format("Exception occurred in worker ILicenseAssignmentWorker.AssignLicensesToSoftware {0}", ex));            
          }
          
          // Release comes after the catch block, so it is reached after a successful run and after
          // a logged exception alike.
          mutex.ReleaseMutex();
        }
        else
        {
          LogHelper.LogInfo("License Assignment: Unable to activate process. Another assignment or import process is already in progress.");
        }
      }
      
    }

    public void Activate()
    {
      AssignLicensesToSoftware();
    }
  }
}
