// Stand-in for the application platform: the schema name of the activity (task) type.
namespace talnerex.SPS.DataLayer
{
    public static class SPSActivityTypeBase
    {
        public const string SPSClassName = "SPSActivityTypeBase";
    }
}
