// Stand-in for the application platform: whether an attribute is the row's time stamp.
namespace talnerex.SPS.DataLayer.Schema
{
    public enum AttributeTimeStamp
    {
        NoTimeStamp = 0,
        TimeStamp = 1
    }
}
