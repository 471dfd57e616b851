/*
 * Declares the incident contract: dependencies and filters, repair and computer reinstall or
 * recovery, a merge check, and switching an incident between standard and major, including
 * proposing major and declining that proposal.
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
    public interface IIncidentManagementService
    {
        DependencyInfo[] GetDependencies(Guid objID);
        FilterItem[] GetIncidentFilterStatuses();
        IncidentFilters GetFilters(Guid userId);
        /// <summary>
        /// affectedUserIDs is optional and defaults to null, which differs from passing an empty
        /// array.
        /// </summary>
        IncidentFilters GetReportFilters(Guid userId, bool allAssets, Guid[] affectedUserIDs = null);
        string GetUsersFilter();
        Guid RepairService(Guid incidentId);
        /// <summary>
        /// Maps a fragment id and fragment name to one object Guid.
        /// </summary>
        Guid GetObjectId(Guid fragmentId, string fragmentName);
        CheckValidateItemInfo CheckResetAccount(Guid objectId, string type);
        SelectComputerInfo GetReinstallSelectComputerInfo(Guid ticketObjectId);
        void ReinstallComputer(ReinstallComputerInfo data);
        /// <summary>
        /// Has the same signature as IProblemManagementService.IsAlreadyMerged.
        /// </summary>
        bool IsAlreadyMerged(Guid[] ids);
        SelectComputerInfo GetRecoverSelectedComputerInfo(Guid ticketObjectId);
        /// <summary>
        /// Keyed by a computer id rather than a ticket id.
        /// </summary>
        RecoverComputerImageInfo GetBackupImages(Guid computerID);
        void RecoverComputer(RecoverComputerInfo data);
        void SwitchToMajor(Guid objectID, MarkAsMajorIncidentInfo info);
        /// <summary>
        /// Two required bools, so every caller states both choices.
        /// </summary>
        void SwitchToStandard(Guid objectID, bool revertFromMajor, bool removeServiceFromSac);
        void ProposeMajor(Guid objectID, ProposeMajorIncidentInfo info);
        /// <summary>
        /// Takes only the object id, with no info object, unlike ProposeMajor.
        /// </summary>
        void DeclineProposeMajor(Guid objectID);
    }
}
