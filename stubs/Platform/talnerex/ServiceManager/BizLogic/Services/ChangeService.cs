// Stand-in for the legacy service manager engine of the platform: the change service.
using System;
using talnerex.SPS.Contracts.ServiceManager.ServiceContracts;

namespace talnerex.ServiceManager.BizLogic.Services
{
    /// <summary>The stand-in has no notification engine: a new change request is checked to be named, nobody is notified.</summary>
    public class ChangeService : IChangeService
    {
        public void NotifyChangeRequestCreated(Guid changeRequestId, Guid changeTemplate)
        {
            if (changeRequestId == Guid.Empty) throw new ArgumentException("No change request given.", nameof(changeRequestId));
        }
    }
}
