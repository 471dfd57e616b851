// Stand-in for the legacy service manager engine of the platform: the self service portal's application name.
namespace talnerex.ServiceManager.Common
{
    public static class SelfServicePortalInfo
    {
        public const string ApplicationName = "SelfServicePortal";
    }
}
