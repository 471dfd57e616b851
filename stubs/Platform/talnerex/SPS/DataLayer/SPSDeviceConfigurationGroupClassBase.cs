// Stand-in for the application platform: the schema name of the device configuration group class.
namespace talnerex.SPS.DataLayer
{
    public static class SPSDeviceConfigurationGroupClassBase
    {
        public const string SPSClassName = "SPSDeviceConfigurationGroupClassBase";
    }
}
