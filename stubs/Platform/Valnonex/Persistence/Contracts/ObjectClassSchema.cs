// Stand-in for the application platform.
using System;

namespace Valnonex.Persistence.Contracts
{
    /// <summary>A schema class (one table of a type).</summary>
    public class ObjectClassSchema
    {
        public Guid Id { get; set; }
    
        public string Name { get; set; }
    
        public string InternalName { get; set; }
    
        public string Title { get; set; }
    }
}
