// Stand-in for the application platform: a type's link to one of its classes.
namespace talnerex.SPS.DataLayer.Schema.Internal
{
    public class ObjectTypeToClass : IConfigurationItemToDataDefinition
    {
        public ObjectTypeToClass(ObjectType type, ObjectClass relatedClass)
        {
            ConfigurationItem = type;
            RelatedDataDefinition = relatedClass;
            IsMultiple = relatedClass.IsUsedMultipleInAnyType;
        }

        public IConfigurationItem ConfigurationItem { get; }

        public IDataDefinition RelatedDataDefinition { get; }

        public bool IsMultiple { get; }
    }
}
