// Stand-in for the application platform: values of the common State pickup the callers name.
namespace talnerex.SPS.DataLayer
{
    public enum SPSCommonState
    {
        SPSAccountActive = 2001,
    }
}
