// Stand-in for the application platform: visits the kinds of schema objects.
namespace Valnonex.Persistence.Contracts
{
    public interface ISchemaObjectVisitor
    {
        void VisitSchemaObject(SchemaObject schemaObject);

        void VisitAttributeSchema(AttributeSchema attributeSchema);

        void VisitRelationSchema(RelationSchema relationSchema);

        void VisitObjectClassSchema(ObjectClassSchema objectClassSchema);

        void VisitObjectTypeSchema(ObjectTypeSchema objectTypeSchema);
    }
}
