// Stand-in for the application platform: the Empirum connector service.
using System;

namespace talnerex.SPS.Contracts.Connectors.Empirum
{
    public interface IEmpirumService
    {
        void ReinstallComputerFromTicket(Guid computerId, Guid ticketObjectId, Guid ticketTypeId);

        EasyRecoveryImage[] GetEasyRecoveryImages(Guid computerId);

        void RecoverComputerFromTicket(Guid computerId, EasyRecoveryImage image, Guid ticketObjectId, Guid ticketTypeId, string password);
    }
}
