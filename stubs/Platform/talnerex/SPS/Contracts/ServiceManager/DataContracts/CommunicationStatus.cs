// Stand-in for the application platform: states of a communication update of a major incident or change.
namespace talnerex.SPS.Contracts.ServiceManager.DataContracts
{
    public enum CommunicationStatus
    {
        Concept = 0,
        InitialState = Concept,
        Published = 1
    }
}
