// Stand-in for the application platform: the legacy service manager's task service.
using System;
using talnerex.SPS.Contracts.ServiceManager.DataContracts;

namespace talnerex.SPS.Contracts.ServiceManager.ServiceContracts
{
    public interface ITaskService
    {
        void Close(Guid[] taskObjectIds, TaskCloseInfo info);
    }
}
