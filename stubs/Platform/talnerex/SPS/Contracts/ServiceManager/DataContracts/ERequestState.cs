// Stand-in for the application platform: the request states of a ticket (the common State values).
namespace talnerex.SPS.Contracts.ServiceManager.DataContracts
{
    public enum ERequestState
    {
        New = 200,
        Finished = 204
    }
}
