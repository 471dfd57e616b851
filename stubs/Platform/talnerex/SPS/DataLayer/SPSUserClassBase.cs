// Stand-in for the application platform: the schema name of the user class.
namespace talnerex.SPS.DataLayer
{
    public static class SPSUserClassBase
    {
        public const string SPSClassName = "SPSUserClassBase";
    }
}
