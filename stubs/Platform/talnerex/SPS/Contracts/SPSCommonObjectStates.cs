// Stand-in for the application platform: common object states (SPSCommonClassBase.State) the service manager filters on.
namespace talnerex.SPS.Contracts
{
    public enum SPSCommonObjectStates
    {
        /// <summary>The final state of an activity (the closed state, 204, of the activity states).</summary>
        Final = 204
    }
}
