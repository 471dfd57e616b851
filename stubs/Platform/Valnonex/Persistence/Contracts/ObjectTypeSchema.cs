// Stand-in for the application platform: the schema of an object type (its main class, related classes and settings).
using System.Collections.Generic;

namespace Valnonex.Persistence.Contracts
{
    public class ObjectTypeSchema : SchemaObject
    {
        /// <summary>True for a type made of its main class only.</summary>
        public bool IsSimpleType { get; set; }

        public ObjectClassSchema MainClass { get; set; }

        /// <summary>The same as <see cref="MainClass"/>.</summary>
        public ObjectClassSchema BaseClass => MainClass;

        public List<RelatedClassInfo> RelatedClasses { get; set; } = new List<RelatedClassInfo>();

        public AutoNumbering AutoNumbering { get; set; }

        public bool EnableHistory { get; set; }

        public string HistoryExpression { get; set; }

        public string StateGroup { get; set; }

        public string StateClassName { get; set; }

        public string StateAttributeName { get; set; }

        public string Icon { get; set; }

        public string Color { get; set; }

        public bool SupportMultipleCurrencies { get; set; }

        public int AddActionPosition { get; set; }

        public bool ArchiveCleanupEnabled { get; set; }

        public string ArchiveCleanupExpression { get; set; }

        public override void AcceptVisitor(ISchemaObjectVisitor visitor) => visitor.VisitObjectTypeSchema(this);
    }
}
