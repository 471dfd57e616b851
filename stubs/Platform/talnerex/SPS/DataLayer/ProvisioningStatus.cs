// Stand-in for the application platform: the provisioning status pickup of a service booking.
namespace talnerex.SPS.DataLayer
{
    public enum ProvisioningStatus
    {
        ProvisioningPending = 1,
        ProvisioningComplete = 2,
    }
}
