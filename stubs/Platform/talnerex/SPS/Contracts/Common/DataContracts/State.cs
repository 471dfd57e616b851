// Stand-in for the application platform: common object states (SPSCommonClassBase.State) of services and portfolios.
namespace talnerex.SPS.Contracts.Common.DataContracts
{
    public enum State
    {
        Logical = 1010,
        Accepted = 1012,
        Uninstalling = 1013
    }
}
