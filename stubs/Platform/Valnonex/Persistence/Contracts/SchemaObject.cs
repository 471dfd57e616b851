// Stand-in for the application platform: the base of the schema objects (types, classes, attributes, relations).
using System;

namespace Valnonex.Persistence.Contracts
{
    public class SchemaObject
    {
        public Guid Id { get; set; }

        public string InternalName { get; set; }

        public string DisplayName { get; set; }

        public string Description { get; set; }

        public string DisplayExpression { get; set; }

        public ProtectionLevel ProtectionLevel { get; set; }

        public SchemaType SchemaType { get; set; }

        /// <summary>Calls the visitor's method for this object's kind.</summary>
        public virtual void AcceptVisitor(ISchemaObjectVisitor visitor) => visitor.VisitSchemaObject(this);
    }
}
