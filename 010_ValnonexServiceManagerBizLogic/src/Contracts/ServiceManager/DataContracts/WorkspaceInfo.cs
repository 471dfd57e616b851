/*
 * Describes a workspace: identity, texts, type, visibility, icon, creator, activation flag, the
 * allowed categories and roles, and single defaults for category, role, change template and
 * sender.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using talnerex.SPS.Contracts.ServiceManager.DataContracts;
using Valnonex.Contracts.Platform.Data;
using Valnonex.Contracts.ServiceManagement.DataContracts;
using Valnonex.Contracts.ServiceManagement.DataContracts.EQM;
using Valnonex.Contracts.ServiceManagement.DataContracts.TimeTracking;
using Valnonex.Contracts.ServiceManagement.DataContracts.CallTracker;
using Valnonex.Contracts.ServiceManagement.DataContracts.SearchTickets;

namespace Valnonex.ServiceManager.Contracts.DataContracts
{
    public class WorkspaceInfo
    {
        public Guid ID { get; set; }
        public DateTime CreatedDate { get; set; }
        public string Title { get; set; }
        public string Description { get; set; }
        public WorkspaceType Type { get; set; }
        /// <summary>
        /// WorkspaceVisibility has no member for 0, so an unassigned Visibility holds 0, which
        /// names no defined member.
        /// </summary>
        public WorkspaceVisibility Visibility { get; set; }
        public string Icon { get; set; }
        public Guid Creator { get; set; }
        public bool Activated { get; set; }
        /// <summary>
        /// Categories and Roles are arrays, while DefaultCategory and DefaultRole are single Guids.
        /// </summary>
        public Guid[] Categories { get; set; }
        public Guid[] Roles { get; set; }
        /// <summary>
        /// This type does not check that the default is one of the Categories.
        /// </summary>
        public Guid DefaultCategory { get; set; }
        public Guid DefaultRole { get; set; }
        public Guid DefaultChangeTemplate { get; set; }
        public string DefaultSender { get; set; }
    }
}
