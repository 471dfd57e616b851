// Stand-in for the legacy service manager engine of the platform: the incident service. State changes are written to the data layer; the operations the stand-in does not model throw NotSupportedException.
using System;
using System.Linq;
using talnerex.SPS.Contracts.ServiceManager.DataContracts;
using talnerex.SPS.DataLayer.Command;
using Valnonex.Contracts.ServiceManagement.ServiceContracts;

namespace talnerex.ServiceManager.BizLogic.Services
{
    /// <summary>
    /// Accept, pause, close, reopen and withdraw set the common State (SPSCommonClassBase.State: 201 accepted,
    /// 203 paused, 204 closed, 200 new); close and withdraw also write the solution text.
    /// </summary>
    public class IncidentService : IIncidentService, ISvmIncidentService
    {
        public void Accept(AcceptIncidentsInfo acceptInfo) => Require(acceptInfo).ObjectIds.ToList().ForEach(id => SetState(id, ActivityStates.Accepted));

        public void ReturnToRole(Guid objectId, string comments) => SetState(objectId, ActivityStates.New);

        public void Pause(PauseIncidentsInfo pauseInfo) => Require(pauseInfo).ObjectIds.ToList().ForEach(id => SetState(id, ActivityStates.Paused));

        public void Close(CloseIncidentInfo info)
        {
            SetState(Require(info).ObjectId, ActivityStates.Closed);
            SetSolution(info.ObjectId, info.SolutionHTML);
        }

        public void Close(Guid[] incidentObjectIds, IncidentCloseInfo info)
        {
            foreach (Guid id in incidentObjectIds) Close(new CloseIncidentInfo { ObjectId = id });
        }

        public void Reopen(ReopenTicketCommonInfo info) => SetState(Require(info).ObjectId, ActivityStates.New);

        public void Withdraw(WithdrawInfo info)
        {
            SetState(Require(info).ObjectId, ActivityStates.Closed);
            SetSolution(info.ObjectId, info.Comments);
        }

        public Guid Create(IncidentTicketInfo info) => throw NotModelled();
        public void Rate(RatingInfo info) => throw NotModelled();
        public void Transmute(TransmutationInfo info) => throw NotModelled();
        public void AddComment(CommentInfo commentInfo) => throw NotModelled();
        public void Edit(EditIncidentsInfo editInfo) => throw NotModelled();
        public void Forward(ForwardIncidentsInfo forwardInfo) => throw NotModelled();
        public void Merge(MergeIncidentsInfo mergeInfo) => throw NotModelled();
        public void TrackWorkingTime(TrackTimeIncidentsInfo trackTimeInfo) => throw NotModelled();
        public void Update(UpdateIncidentInfo updateInfo) => throw NotModelled();
        public void Update(TicketTransmutationInfo updateInfo, bool skipRaiseCoRuEvent) => throw NotModelled();
        public IncidentTicketDetailsInfo[] GetIncidentsForMobile(GetIncidentsInfo getIncidentsInfo) => throw NotModelled();
        public QuickCallInfo[] GetQuickCalls(GetQuickCallsInfo info) => throw NotModelled();

        /// <summary>Every quick call is open to every user in the stand-in (no audiences).</summary>
        public string GetUserQuickCallsAudienceWhereExpression(Guid userId) => "1=1";

        public bool IsAlreadyMerged(Guid[] ids) => throw NotModelled();

        private static T Require<T>(T info) where T : class => info ?? throw new ArgumentNullException(nameof(info));

        private static NotSupportedException NotModelled() => new NotSupportedException("The stand-in service manager engine does not model this incident operation.");

        private static void SetState(Guid id, ActivityStates state)
        {
            var command = new UpdateQueryCommand("SPSCommonClassBase", "State", "@State AS State", "[Expression-ObjectID] = @Id");
            command.AsqlParameters.Add("@State", (int)state);
            command.AsqlParameters.Add("@Id", id);
            command.Execute();
        }

        private static void SetSolution(Guid id, string solution)
        {
            if (solution == null) return;
            var command = new UpdateQueryCommand("SPSActivityClassBase", "Solution", "@Solution AS Solution", "[Expression-ObjectID] = @Id");
            command.AsqlParameters.Add("@Solution", solution);
            command.AsqlParameters.Add("@Id", id);
            command.Execute();
        }
    }
}
