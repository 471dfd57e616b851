// Stand-in for the application platform: summary of a schema object type.
using System;

namespace Valnonex.Persistence.Contracts
{
    public class ObjectTypeInfo
    {
        public Guid Id { get; set; }
        public string InternalName { get; set; }
        public string DisplayName { get; set; }
        public string MainClassName { get; set; }
    }
}
