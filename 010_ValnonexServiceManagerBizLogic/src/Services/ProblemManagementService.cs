/*
 * Runs problem-ticket operations: closing, merging, checking for earlier merges and flagging known
 * errors. Close and Merge validate their input, then hand the work to an ActivityProblem built
 * from the ticket's object id. IsAlreadyMerged and FlagAsKnownError go straight through the
 * injected database provider, and flagging also records a journal entry through the journal
 * service. Every operation runs inside an SpsBizLogicSecurityContext that is disposed when the
 * operation ends.
 */
using System;
using System.Data;
using System.Linq;
using AutoMapper;
using Valnonex.Contracts.Platform.Data;
using Valnonex.Contracts.ServiceManagement.DataContracts;
using Valnonex.Contracts.ServiceManagement.ServiceContracts;
using Valnonex.Persistence.Contracts;
using talnerex.ServiceManager.BizLogic.Components;
using talnerex.ServiceManager.Common.Profiles;
using talnerex.SPS.Contracts.ServiceManager.DataContracts;
using talnerex.SPS.Security;
using Valnonex.Common.DomainModel.Adapter;
using Valnonex.ServiceManager.BizLogic.Utility;

namespace Valnonex.ServiceManager.BizLogic.Services
{
    public class ProblemManagementService : IProblemManagementService //ReSharper disable once UnusedMember.Global
    {
        private readonly IDbProvider _dbProvider;
        private readonly IJournalService _journalService;

        /// <summary>
        /// Runs once, before the type is first used, so the close-ticket mapping profile is in
        /// place when Close maps its input.
        /// </summary>
        static ProblemManagementService()
        {
            AutomapperTypeAdapterRegistry.RegisterProfile(new CloseTicketProfile());
        }

        public ProblemManagementService(IDbProvider dbProvider, IJournalService journalService)
        {
            _dbProvider = dbProvider;
            _journalService = journalService;
        }

        public void Close(CloseProblemInfo info)
        {
            if (info == null)
            {
                throw new ArgumentNullException("info");
            }

            // Validation here happens before the security context is entered, unlike Merge.
            if (info.Id == Guid.Empty)
            {
                throw new ArgumentException("Object ID of Incident is not defined");
            }

            using (new SpsBizLogicSecurityContext())
            {
                // The mail and notification flags are set on the problem before Close is called,
                // so they apply to that close.
                var problem = new ActivityProblem(info.Id)
                {
                    SendMailToAttachedUsers = info.SendMailToUsers,
                    SendMailToInitiator = info.SendMailToInitiator,
                    InformFurtherUsers = info.InformFurtherUsers
                };
                problem.Close(AutomapperTypeAdapterRegistry.Mapper.Map<ProblemCloseInfo>(info));
            }
        }

        public void Merge(MergeProblemsInfo mergeInfo)
        {
            using (new SpsBizLogicSecurityContext())
            {
                // The target id is resolved through DataHelper first, so the empty check below
                // tests the resolved value, not the raw input.
                mergeInfo.TargetObjectId = DataHelper.GetObjectId(mergeInfo.TargetObjectId, "SPSActivityClassBase");
                if (mergeInfo.ObjectIds == null || mergeInfo.ObjectIds.Length == 0)
                {
                    throw new ArgumentException("Problem object ids are not defined");
                }

                if (mergeInfo.TargetObjectId == Guid.Empty)
                {
                    throw new ArgumentException("Target Problem Object Id is empty");
                }

                var problem = new ActivityProblem(mergeInfo.TargetObjectId);
                problem.MergeWith(mergeInfo);
            }
        }

        public bool IsAlreadyMerged(Guid[] ids)
        {
            using (new SpsBizLogicSecurityContext())
            {
                // Each id is quoted and the ids are comma-joined, e.g. two ids give 'id1','id2'
                // for the IN list.
                var idsToCheck = string.Join(",", ids.Select(id => "'" + id + "'"));

                var where = "ParentMergedProblem is not null and [Expression-ObjectID] in (" + idsToCheck + ")";

                var dataTable = _dbProvider.GetData("SPSActivityClassBase", "ID", where);

                // Returns true if at least one given id has a parent merged problem.
                return dataTable.Rows.Count > 0;
            }
        }

        public void FlagAsKnownError(FlagProblemsInfo flagInfo)
        {
            using (new SpsBizLogicSecurityContext())
            {
                // Writes 1 or 0, e.g. KnownError true gives "1 as KnownError", for the row
                // matching the flagged object id.
                _dbProvider.Update("SPSActivityClassGroupTicket", "KnownError",string.Format("{0} as KnownError", flagInfo.KnownError?1:0), string.Format("[Expression-ObjectID] = '{0}'", flagInfo.ObjectId));
                // The entry type follows the flag's direction, and the creator is the current
                // interactive user.
                var info = new AddJournalEntryInfo()
                           {
                               ObjectId = flagInfo.ObjectId, EntryType = flagInfo.KnownError ? EntryTypes.MarkedAsKnownError : EntryTypes.UnmarkedAsKnownError, Creator = SpsPrincipal.Current.InteractivePrincipal.Identity.UserFragmentID, Comments = flagInfo.Comment,
                           };
                _journalService.AddJournalEntry(info);
            }
        }//ReSharper restore UnusedMember.Global
    }
}
