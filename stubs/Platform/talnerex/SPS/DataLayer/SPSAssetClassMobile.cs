// Stand-in for the application platform: the schema name of the mobile device class.
namespace talnerex.SPS.DataLayer
{
    public static class SPSAssetClassMobile
    {
        public const string SPSClassName = "SPSAssetClassMobile";
    }
}
