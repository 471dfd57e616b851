// Stand-in for the application platform: the class kinds under their short name (values of ObjectClassType).
namespace talnerex.SPS.DataLayer.Schema
{
    public static class ClassType
    {
        public const ObjectClassType Root = ObjectClassType.Root;
        public const ObjectClassType InstantiableTypeInformation = ObjectClassType.InstantiableTypeInformation;
        public const ObjectClassType AbstractTypeInformation = ObjectClassType.AbstractTypeInformation;
    }
}
