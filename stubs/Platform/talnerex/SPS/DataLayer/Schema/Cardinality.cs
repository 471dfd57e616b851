// Stand-in for the application platform: how often a class occurs in an object type.
namespace talnerex.SPS.DataLayer.Schema
{
    public enum Cardinality
    {
        One = 0,
        ZeroOrOne = 1,
        OneOrMany = 2,
        ZeroOrMany = 3,
        OneToMany = OneOrMany,
        ZeroToOne = ZeroOrOne,
        ZeroToMany = ZeroOrMany
    }
}
