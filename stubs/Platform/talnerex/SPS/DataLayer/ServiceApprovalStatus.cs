// Stand-in for the application platform: the approval status pickup of a service booking.
namespace talnerex.SPS.DataLayer
{
    public enum ServiceApprovalStatus
    {
        Approved = 2,
    }
}
