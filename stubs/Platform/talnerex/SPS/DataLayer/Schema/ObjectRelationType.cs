// Stand-in for the application platform: the kinds of relations between classes.
namespace talnerex.SPS.DataLayer.Schema
{
    public enum ObjectRelationType
    {
        NAToOneRelation = 0,
        NAToNBRelation = 1,
        OneToMany = NAToOneRelation,
        Nm = NAToNBRelation
    }
}
