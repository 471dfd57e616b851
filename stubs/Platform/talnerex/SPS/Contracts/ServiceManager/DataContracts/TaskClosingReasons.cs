// Stand-in for the application platform: why a task was closed.
namespace talnerex.SPS.Contracts.ServiceManager.DataContracts
{
    public enum TaskClosingReasons
    {
        Solutionfound = 1,
    }
}
