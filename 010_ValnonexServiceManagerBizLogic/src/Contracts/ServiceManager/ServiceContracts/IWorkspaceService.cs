/*
 * Declares workspace access: the workspaces of a user, the current user's workspace, one workspace
 * by id, a move driven by a request object, and a switch that tells whether workspaces are enabled
 * at all.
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
using Valnonex.ServiceManager.Contracts.DataContracts;

namespace Valnonex.ServiceManager.Contracts.ServiceContracts
{
    public interface IWorkspaceService
    {
        /// <summary>
        /// loadAll is false when the caller omits it.
        /// </summary>
        WorkspaceInfo[] GetWorkspaces(Guid userId, bool loadAll = false);
        WorkspaceInfo GetUserCurrentWorkspace();
        WorkspaceInfo GetWorkspaceById(Guid id);
        void MoveToWorkspace(MoveToWorkspaceRequest info);
        bool WorkspacesEnabled();
    }
}
