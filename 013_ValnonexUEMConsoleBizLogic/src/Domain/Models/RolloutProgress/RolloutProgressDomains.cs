/*
 * Plain data shapes for rollout progress, with no logic of their own. One set of installed, total
 * and percentage values is reused for each device or software within a group, and for each
 * software and each device over all active groups. A per-group summary splits the group's devices
 * into fully, partly and not started. The rollout progress services calculate, return and clean
 * these shapes.
 */
using System;

namespace Valnonex.UEMConsole.Domain.Models.RolloutProgress
{
    /// <summary>
    /// Installed of total items, and the percentage.
    /// </summary>
    public class UEMBaseRolloutProgressValuesDomain
    {
        public int? Installed { get; set; }
        public int? Total { get; set; }
        public decimal? Progress { get; set; }
        public bool IsErrorOccured { get; set; }
    }

    /// <summary>
    /// Progress of one device or software within one assignment group.
    /// </summary>
    public class UEMRolloutProgressPerAssignmentGroupDomain
    {
        public Guid ID { get; set; }
        /// <summary>
        /// ObjectID is the device or software. The group is named by both its ID and its ObjectID,
        /// the same key pair that UEMBaseObjectDomain gives each store object.
        /// </summary>
        public Guid ObjectID { get; set; }
        public Guid AssignmentGroupID { get; set; }
        public Guid AssignmentGroupObjectID { get; set; }
        public UEMBaseRolloutProgressValuesDomain RolloutProgressValues { get; set; }
    }

    /// <summary>
    /// Share of a group's devices fully, partly and not yet served.
    /// </summary>
    public class UEMGroupRolloutProgressGeneralDomain
    {
        public Guid ID { get; set; }
        public Guid SysObjectID { get; set; }
        /// <summary>
        /// Each share has a percentage here and a count in the matching Absolute field below.
        /// </summary>
        public decimal? FullyComplete { get; set; }
        public decimal? PartiallyComplete { get; set; }
        public decimal? NotStarted { get; set; }
        public int? FullyCompleteAbsolute { get; set; }
        public int? PartiallyCompleteAbsolute { get; set; }
        public int? NotStartedAbsolute { get; set; }
    }

    /// <summary>
    /// Progress of one software over all groups, as the object progress service returns it; it
    /// holds no group keys.
    /// </summary>
    public class UEMObjectRolloutProgressGeneralDomain
    {
        public Guid ID { get; set; }
        public Guid SysObjectID { get; set; }
        public UEMBaseRolloutProgressValuesDomain RolloutProgressValues { get; set; }
    }

    /// <summary>
    /// The same shape for one device over all groups.
    /// </summary>
    public class UEMDeviceRolloutProgressGeneralDomain
    {
        public Guid ID { get; set; }
        public Guid SysObjectID { get; set; }
        public UEMBaseRolloutProgressValuesDomain RolloutProgressValues { get; set; }
    }
}
