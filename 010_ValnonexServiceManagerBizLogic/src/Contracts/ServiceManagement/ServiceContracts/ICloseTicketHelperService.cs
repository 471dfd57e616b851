/*
 * Declares the contract for closing tickets. Most members take a set of ticket object ids and
 * return init data, flags, ids or lookup tables for the close dialog, and CloseIncidents takes the
 * gathered CloseActivityInfo. Several members hand back several results through out or ref
 * parameters rather than a return object.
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

namespace Valnonex.Contracts.ServiceManagement.ServiceContracts
{
    public interface ICloseTicketHelperService
    {
        /// <summary>
        /// ticketType is optional and defaults to null, so callers may omit it.
        /// </summary>
        CloseIncidentInitInfo GetInitInfo(IEnumerable<Guid> objectIds, string ticketType = null);
        CloseProblemInitInfo GetProblemInitInfo(IEnumerable<Guid> objectIds);
        CloseTaskInitInfo GetTaskInitInfo(IEnumerable<Guid> objectIds);
        CloseChangeInitInfo GetChangeInitInfo(IEnumerable<Guid> objectIds);
        /// <summary>
        /// Takes a List, while the Get…InitInfo members take an IEnumerable and the members below
        /// take arrays.
        /// </summary>
        Guid[] GetInitiators(List<Guid> ticketIds);
        /// <summary>
        /// Both strings are ref parameters: the caller's values go in and the method may replace
        /// either one.
        /// </summary>
        void InitializeSolution(Guid[] ticketObjectIds, ref string solutionText, ref string solutionHtml);
        /// <summary>
        /// Two out arrays hold the results; the method must assign both before it returns.
        /// </summary>
        void GetRelatedActivities(Guid[] ticketObjectIds, out Guid[] relatedIncidentIds, out Guid[] relatedProblemIds);
        /// <summary>
        /// Returns its two flags through out parameters, which the method must assign before it
        /// returns.
        /// </summary>
        void InitCloseRelatedValues(Guid[] activitiesObjectId, out bool closeRelatedIncidents, out bool closeRelatedProblems);
        void InitSendMailToUserValues(IEnumerable<Guid> objectIds, out bool sendMailToUser, out bool sendMailToAttachedUsers);
        /// <summary>
        /// The result maps one Guid to one Guid, so each key appears at most once.
        /// </summary>
        Dictionary<Guid, Guid> GetAnnouncements(IEnumerable<Guid> ticketObjectIds);
        /// <summary>
        /// includeInitiator is a required flag, so every caller must state whether the initiator is
        /// counted.
        /// </summary>
        Guid[] GetAttachedUsers(List<Guid> ticketIds, bool includeInitiator);
        /// <summary>
        /// Uses the type's full namespace to name the talnerex AffectedByIncident, whatever other
        /// imported namespaces declare.
        /// </summary>
        talnerex.SPS.Contracts.ServiceManager.DataContracts.AffectedByIncident GetAffectedAssetAndService(IEnumerable<Guid> incidentIds);
        /// <summary>
        /// Returns a plain int for a set of incidents, whereas GetErrorType below returns a
        /// nullable enum for a single one.
        /// </summary>
        int GetIncidentErrorType(IEnumerable<Guid> incidentIds);
        bool GetAttachedUserNotificationFlag(List<Guid> objectIds);
        CloseTicketSolution GetSolutionFromKbArticle(Guid kbArticleId);
        /// <summary>
        /// Both arguments are ints, and the result is a string-to-string map.
        /// </summary>
        Dictionary<string, string> GetCloseReasons(int state, int stateGroup);
        Dictionary<string, string> GetAvailabilities();
        Dictionary<string, string> GetApprovalReasons();
        Dictionary<string, string> GetErrorTypes();
        Dictionary<string, string> GetTaskReasons();
        void CloseIncidents(CloseActivityInfo closeData);
        talnerex.SPS.Contracts.ServiceManager.DataContracts.AffectedByIncident GetAffectedByIncident(Guid incidentId);
        /// <summary>
        /// The return type is nullable, so null is a possible result distinct from any
        /// ActivityErrorType value.
        /// </summary>
        ActivityErrorType? GetErrorType(Guid incidentId);
    }
}
