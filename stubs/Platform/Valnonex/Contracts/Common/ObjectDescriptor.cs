// Stand-in for the application platform.
using System;

namespace Valnonex.Contracts.Common
{
    /// <summary>Identifies one object by id and entity type.</summary>
    public class ObjectDescriptor
    {
        public Guid ObjectId { get; set; }
    
        public string EntityType { get; set; }
    
        public string DisplayString { get; set; }
    }
}
