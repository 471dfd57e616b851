// Stand-in for the application platform: a referenced object (ID and display name).
using System;

namespace talnerex.ServiceManager.Common
{
    public class ObjectReferenceInfo
    {
        public Guid Id { get; set; }
        public string Name { get; set; }
    }
}
