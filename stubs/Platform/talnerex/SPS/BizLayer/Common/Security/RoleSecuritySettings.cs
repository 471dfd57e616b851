// Stand-in for the application platform.
using System;
using System.Collections.Generic;

namespace talnerex.SPS.BizLayer.Common.Security
{
    /// <summary>Security settings of one role: type rules and dimension rules, keyed by type/dimension id.</summary>
    public class RoleSecuritySettings
    {
        public Guid RoleID { get; set; }
    
        public Guid ObjectID { get; set; }
    
        public Dictionary<Guid, TypeSecurityRule> Types { get; set; } = new Dictionary<Guid, TypeSecurityRule>();
    
        public Dictionary<Guid, DimensionSecurityRule> CostCenters { get; set; } = new Dictionary<Guid, DimensionSecurityRule>();
    
        public Dictionary<Guid, DimensionSecurityRule> Locations { get; set; } = new Dictionary<Guid, DimensionSecurityRule>();
    
        public Dictionary<Guid, DimensionSecurityRule> OrgUnits { get; set; } = new Dictionary<Guid, DimensionSecurityRule>();

        /// <summary>The stored role object the settings are written to.</summary>
        public talnerex.SPS.DataLayer.SPSObject OriginalObject { get; set; }
    }
}
