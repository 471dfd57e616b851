// Stand-in for the application platform: whether an attribute may be empty.
namespace talnerex.SPS.DataLayer.Schema
{
    public enum AttributeAllowNull
    {
        No = 0,
        NotNull = 0,
        Yes = 1,
        AllowNull = 1
    }
}
