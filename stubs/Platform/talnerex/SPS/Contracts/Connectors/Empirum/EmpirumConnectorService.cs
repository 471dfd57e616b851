// Stand-in for the application platform: the Empirum connector (no connector to an Empirum server is part of this program).
using System;

namespace talnerex.SPS.Contracts.Connectors.Empirum
{
    /// <summary>Knows no recovery images; reinstalling or recovering a computer is refused.</summary>
    public class EmpirumConnectorService : IEmpirumService
    {
        public void ReinstallComputerFromTicket(Guid computerId, Guid ticketObjectId, Guid ticketTypeId) =>
            throw new NotSupportedException("No Empirum connector is installed.");

        public EasyRecoveryImage[] GetEasyRecoveryImages(Guid computerId) => new EasyRecoveryImage[0];

        public void RecoverComputerFromTicket(Guid computerId, EasyRecoveryImage image, Guid ticketObjectId, Guid ticketTypeId, string password) =>
            throw new NotSupportedException("No Empirum connector is installed.");
    }
}
