/*
 * Processes imported demands with a new ImportedDemandsProcessor per call. Activate wraps that run
 * in a named mutex from the Global namespace, and if the mutex is already held, only an info
 * message is logged. Otherwise the start is logged and the run executes. Any exception is logged
 * as an error, and the mutex is released in a finally block.
 */
using System;
using System.Threading;
using Valnonex.Contracts.Common.Services;
using Valnonex.LicenseManager.BizLogic.Common;
using Valnonex.LicenseManager.BizLogic.Helpers;
using talnerex.LicenseManager.BizLogic;
using Valnonex.Persistence.Contracts;
using talnerex.LicenseManager.BizLogic.Common;
using talnerex.LicenseManager.BizLogic.Common.ServiceContracts;
using talnerex.LicenseManager.BizLogic.Components.Processes;

namespace Valnonex.LicenseManager.BizLogic.Services
{
	public class ImportedDemandsService : IImportedDemandsWorker, IActivatable
	{
		#region methods

		/// <summary>
		/// Calling this directly bypasses the mutex that Activate takes.
		/// </summary>
		public void ProcessDemands ()
		{
			var importer = new ImportedDemandsProcessor ();
			importer.Execute ();
		}

		public void Activate ()
		{
			using (var mutex = new Mutex (false, GlobalSyncName)) {
				if (ThreadingHelper.TryEnterMutex (mutex)) {
					try {
						LogHelper.LogInfo ("Imported Demands Processor: Activating process ...");
                        ProcessDemands ();
					}
					catch (Exception exception) {
						LogHelper.LogError ($"Exception occurred: {exception}");
					}
					finally {
						mutex.ReleaseMutex ();
					}
				}
				else
					LogHelper.LogInfo (
						"Imported Demands Processor: Unable to activate process. Another process is already in progress.");
			}
		}
		#endregion

		#region variables

		/// <summary>
		/// Global mutex of the process.
		/// </summary>
		public static string GlobalSyncName = "Global\\CE3DF49E-AD57-4E69-BE63-9AA3FCC5353E";

		#endregion
	}
}
