// Stand-in for the application platform.
using System;

namespace Valnonex.Persistence.Contracts
{
    /// <summary>A schema attribute (column) of a class.</summary>
    public class AttributeSchema
    {
        public string Name { get; set; }
    
        public string Title { get; set; }
    }
}
