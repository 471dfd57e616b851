// Stand-in for the application platform.
using System;

namespace talnerex.SPS.BizLayer.Common.Security
{
    /// <summary>Access rule of a role for one entity type; levels are -1 denied, 0 undefined, 1 allowed.</summary>
    public class TypeSecurityRule
    {
        public Guid TypeID { get; set; }
    
        public Guid InternalID { get; set; }
    
        public int ReadAccess { get; set; }
    
        public int WriteAccess { get; set; }
    
        public int CreateAccess { get; set; }
    
        public int DeleteAccess { get; set; }
    }
}
