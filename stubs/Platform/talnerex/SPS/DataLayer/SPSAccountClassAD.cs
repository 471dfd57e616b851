// Stand-in for the application platform: the schema name of the directory account class.
namespace talnerex.SPS.DataLayer
{
    public static class SPSAccountClassAD
    {
        public const string SPSClassName = "SPSAccountClassAD";
    }
}
