// Stand-in for the application platform: the legacy licence-management engine's changes of a relation of an object.
using System;
using System.Collections.Generic;

namespace talnerex.LicenseManager.BizLogic.Common.DataContracts
{
    public class RelationChanges
    {
        public List<RelationChangeItem> ChangedItems { get; set; } = new List<RelationChangeItem>();

        public void AddChange(Guid id, RelationStatus status) => ChangedItems.Add(new RelationChangeItem { Id = id, Status = status });
    }

    /// <summary>One related object added to or removed from the relation.</summary>
    public class RelationChangeItem
    {
        public Guid Id { get; set; }
        public RelationStatus Status { get; set; }
    }
}
