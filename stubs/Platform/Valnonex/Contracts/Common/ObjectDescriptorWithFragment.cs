// Stand-in for the application platform.
using System;

namespace Valnonex.Contracts.Common
{
    /// <summary>An object descriptor that also names one fragment (Id) of the object and its class.</summary>
    public class ObjectDescriptorWithFragment : ObjectDescriptor
    {
        public Guid Id { get; set; }
    
        public string EntityClassName { get; set; }
    
        public string DisplayName { get; set; }
    }
}
