// Stand-in for the application platform: which end of a relation an attribute is.
namespace talnerex.SPS.DataLayer.Schema
{
    public enum AttributeRelationRole
    {
        None = 0,
        Left = 1,
        Right = 2
    }
}
