// Stand-in for the application platform.
using System;

namespace Valnonex.Contracts.Common
{
    /// <summary>Ties a member's ids to the schema class named by Name.</summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Parameter)]
    public class SchemaRelationAttribute : Attribute
    {
        public string Name { get; set; }
    
        public SchemaRelationType Type { get; set; }
    }
}
