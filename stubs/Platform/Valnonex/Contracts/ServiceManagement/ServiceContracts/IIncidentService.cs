// Stand-in for the application platform.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using talnerex.SPS.Contracts.ServiceManager.DataContracts;
using Valnonex.Contracts.Platform.Data;

namespace Valnonex.Contracts.ServiceManagement.ServiceContracts
{
    public interface IIncidentService
    {
        void Accept(AcceptIncidentsInfo acceptInfo);
        void ReturnToRole(Guid objectId, string comments);
        void Pause(PauseIncidentsInfo pauseInfo);
        void Close(CloseIncidentInfo info);
        Guid Create(IncidentTicketInfo info);
        void Rate(RatingInfo info);
        void Reopen(ReopenTicketCommonInfo info);
        void Withdraw(WithdrawInfo info);
        void Transmute(TransmutationInfo info);
        void AddComment(CommentInfo commentInfo);
        void Edit(EditIncidentsInfo editInfo);
        void Forward(ForwardIncidentsInfo forwardInfo);
        void Merge(MergeIncidentsInfo mergeInfo);
        void TrackWorkingTime(TrackTimeIncidentsInfo trackTimeInfo);
        void Update(UpdateIncidentInfo updateInfo);
        void Update(TicketTransmutationInfo updateInfo, bool skipRaiseCoRuEvent);
        IncidentTicketDetailsInfo[] GetIncidentsForMobile(GetIncidentsInfo getIncidentsInfo);
        QuickCallInfo[] GetQuickCalls(GetQuickCallsInfo info);
        string GetUserQuickCallsAudienceWhereExpression(Guid userId);
        bool IsAlreadyMerged(Guid[] ids);
    }
}
