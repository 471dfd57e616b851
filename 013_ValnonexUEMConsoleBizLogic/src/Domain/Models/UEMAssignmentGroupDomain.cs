using System;
using System.Collections.Generic;
using Valnonex.UEMConsole.Domain.Models.Empirum.AssignmentGroups;
using Valnonex.UEMConsole.Domain.Models.Enums;

namespace Valnonex.UEMConsole.Domain.Models
{
    /// <summary>
    /// An assignment group: devices and software with distribution options, kept in the service
    /// store and mirrored on the distribution server (EmpirumId).
    /// </summary>
    public class UEMAssignmentGroupDomain : UEMBaseObjectDomain
    {
        public Guid? EmpirumId { get; set; }

        public Guid? ParentId { get; set; }

        public string Name { get; set; }

        public string Description { get; set; }

        public UEMAssignmentGroupStatusDomain Status { get; set; }

        public DistributionOptionsDomain DistributionOptions { get; set; }

        public UEMAssignmentGroupActionOptionsDomain UEMAssignmentGroupOptions { get; set; }

        public IEnumerable<UEMDeviceDomain> Devices { get; set; }
    }
}
