// Stand-in for the application platform: the schema name of the service booking class.
namespace talnerex.SPS.DataLayer
{
    public static class SVCServiceBookingClassBase
    {
        public const string SPSClassName = "SVCServiceBookingClassBase";
    }
}
