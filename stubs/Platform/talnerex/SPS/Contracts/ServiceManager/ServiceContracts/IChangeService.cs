// Stand-in for the application platform: the legacy service manager's change service.
using System;

namespace talnerex.SPS.Contracts.ServiceManager.ServiceContracts
{
    public interface IChangeService
    {
        void NotifyChangeRequestCreated(Guid changeRequestId, Guid changeTemplate);
    }
}
