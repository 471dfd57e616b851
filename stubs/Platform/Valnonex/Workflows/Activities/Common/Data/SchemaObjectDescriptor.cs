// Stand-in for the application platform (workflow activity runtime).
using System;
namespace Valnonex.Workflows.Activities.Common.Data
{
    /// <summary>Names a schema object (class, type, data definition...) by id and/or name.</summary>
    public class SchemaObjectDescriptor
    {
        public SchemaObjectDescriptor()
        {
        }

        public SchemaObjectDescriptor(SchemaObjectType schemaObjectType, string schemaObjectName)
            : this(Guid.Empty, schemaObjectType, schemaObjectName)
        {
        }

        public SchemaObjectDescriptor(Guid objectId, SchemaObjectType schemaObjectType, string schemaObjectName)
        {
            ObjectId = objectId;
            SchemaObjectType = schemaObjectType;
            SchemaObjectName = schemaObjectName;
        }

        public Guid ObjectId { get; set; }
        public SchemaObjectType SchemaObjectType { get; set; }
        public string SchemaObjectName { get; set; }

        public override string ToString() => SchemaObjectName;
    }
}
