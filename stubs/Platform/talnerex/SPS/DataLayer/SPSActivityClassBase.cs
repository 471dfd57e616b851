// Stand-in for the application platform: the schema name of the activity (task) class.
namespace talnerex.SPS.DataLayer
{
    public static class SPSActivityClassBase
    {
        public const string SPSClassName = "SPSActivityClassBase";
    }
}
