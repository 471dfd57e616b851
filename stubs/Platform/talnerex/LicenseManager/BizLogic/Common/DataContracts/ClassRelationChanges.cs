// Stand-in for the application platform: the legacy licence-management engine's added and removed links of one relation attribute.
using System;
using System.Collections.Generic;

namespace talnerex.LicenseManager.BizLogic.Common.DataContracts
{
    public class ClassRelationChanges
    {
        public List<Guid> AddedRelations { get; set; } = new List<Guid>();
        public List<Guid> RemovedRelations { get; set; } = new List<Guid>();
    }
}
