// Stand-in for the application platform: the role of a schema class.
namespace Valnonex.Persistence.Contracts
{
    public enum ClassType
    {
        Class = 0,
        Object,
        Additional,
        Pickup,
        Enumeration,
        Relation,
        AggregationMixin,
        Root,
        Dynamic,
        SimpleConfigurationItem,
    }
}
