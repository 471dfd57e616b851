// Stand-in for the application platform: an addition to a fragment request (order, paging).
namespace talnerex.SPS.DataLayer
{
    public abstract class FragmentRequestExtension
    {
    }
}
