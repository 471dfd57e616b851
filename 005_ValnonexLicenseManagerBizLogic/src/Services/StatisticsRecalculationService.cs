/*
 * Registered as the IStatisticsRecalculationWorker implementation; activating it starts
 * recalculation of LCM object statistics through the RecoveryObjectsManager singleton.
 */
using Valnonex.Hosting.Contracts;
using talnerex.LicenseManager.BizLogic.Common.ServiceContracts;
using talnerex.LicenseManager.BizLogic.Components.Processes;

namespace Valnonex.LicenseManager.BizLogic.Services
{
    [PandoraServiceImpl(typeof(IStatisticsRecalculationWorker))]
    internal class StatisticsRecalculationService : IStatisticsRecalculationWorker, Valnonex.Contracts.Common.Services.IActivatable
	{
		public void Activate() 
			=> RecoveryObjectsManager.Instance.RecalculateLCMObjectStatistics();
	}
}
