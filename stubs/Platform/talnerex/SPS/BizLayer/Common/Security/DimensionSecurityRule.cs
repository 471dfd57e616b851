// Stand-in for the application platform.
using System;

namespace talnerex.SPS.BizLayer.Common.Security
{
    /// <summary>Access rule of a role for one dimension (cost center, location or org unit).</summary>
    public class DimensionSecurityRule
    {
        public DimensionSecurityRule()
        {
        }
    
        public DimensionSecurityRule(Guid dimensionId, Guid internalId)
        {
            DimensionID = dimensionId;
            InternalID = internalId;
        }
    
        public Guid DimensionID { get; set; }
    
        public Guid InternalID { get; set; }
    
        public bool IsInherit { get; set; }
    }
}
