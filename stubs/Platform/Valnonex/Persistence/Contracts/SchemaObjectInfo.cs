// Stand-in for the application platform.
using System;
using System.Collections.Generic;

namespace Valnonex.Persistence.Contracts
{
    /// <summary>A schema type: its main class and related classes.</summary>
    public class SchemaObjectInfo
    {
        public Guid Id { get; set; }
    
        public string Name { get; set; }

        public string DisplayName { get; set; }
    
        public bool IsSimpleType { get; set; }
    
        public ObjectClassSchema MainClass { get; set; }
    
        public List<RelatedClassSchema> RelatedClasses { get; set; } = new List<RelatedClassSchema>();
    }
}
