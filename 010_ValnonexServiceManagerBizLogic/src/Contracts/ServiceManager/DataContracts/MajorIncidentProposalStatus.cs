/*
 * Lists three proposal states numbered 0 to 2.
 */
namespace Valnonex.ServiceManager.Contracts.DataContracts
{
    /// <summary>Values of SPSActivityClassIncident.MajorIncidentProposalStatus.</summary>
    public enum MajorIncidentProposalStatus
    {
        Proposed = 0,
        Accepted = 1,
        Declined = 2,
    }
}
