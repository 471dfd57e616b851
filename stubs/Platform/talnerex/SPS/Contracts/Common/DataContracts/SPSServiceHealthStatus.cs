// Stand-in for the application platform: availability of a service (SPSArticleClassBase.CurrentAvailability).
namespace talnerex.SPS.Contracts.Common.DataContracts
{
    public enum SPSServiceHealthStatus
    {
        OK = 0,
        Degraded = 1,
        Down = 2
    }
}
