using System;
using Valnonex.UEMConsole.Domain.Models.Empirum.AssignmentGroups.Enums;

namespace Valnonex.UEMConsole.Domain.Models.Empirum.AssignmentGroups
{
    /// <summary>
    /// What a group distributes and when.
    /// </summary>
    public class DistributionOptionsDomain
    {
        public Guid ServiceStoreDistributionOptionsId { get; set; }
        public SchedulerDomain Scheduler { get; set; }
        public DistributionCommandDomain Commands { get; set; }
        public bool ApplyToChildElements { get; set; }
        public bool Wol { get; set; }
        public int? RevokeCount { get; set; }
        public DateTime? RevokeDate { get; set; }
        public UEMAssignmentGroupPostponeOptionDomain UserCanPostpone { get; set; }
    }

    /// <summary>
    /// Which parts of a device an activation of the group updates.
    /// </summary>
    public class UEMAssignmentGroupActionOptionsDomain
    {
        public Guid ServiceStoreEmpirumOptionsId { get; set; }
        public bool OS { get; set; }
        public bool Software { get; set; }
        public bool PXE { get; set; }
    }
}
