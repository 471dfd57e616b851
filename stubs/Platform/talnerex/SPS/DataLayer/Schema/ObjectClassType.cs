// Stand-in for the application platform: the kinds of schema classes (SchemaObjectClass.ClassType).
namespace talnerex.SPS.DataLayer.Schema
{
    public enum ObjectClassType
    {
        Class = 0,
        Object = 1,
        Additional = 2,
        PickupTable = 3,
        Enumeration = 4,
        Relation = 5,
        Root = 6,
        InstantiableTypeInformation = 7,
        AbstractTypeInformation = 8,
        Custom = 9,
        Empty = 10,
    }
}
