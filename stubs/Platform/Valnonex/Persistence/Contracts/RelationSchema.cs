// Stand-in for the application platform.
using System;

namespace Valnonex.Persistence.Contracts
{
    /// <summary>A schema relation between two classes.</summary>
    public class RelationSchema
    {
        public string Name { get; set; }
    
        public string TargetClass { get; set; }
    
        public Cardinality Cardinality { get; set; }
    }
}
