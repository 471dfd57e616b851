// Stand-in for the application platform.
using System;

namespace Valnonex.Services.Description
{
    /// <summary>Describes one member (type, property, operation) of a described service.</summary>
    public abstract class MemberDescriptor
    {
        public string Name { get; set; }
    
        public string Documentation { get; set; }
    }
}
