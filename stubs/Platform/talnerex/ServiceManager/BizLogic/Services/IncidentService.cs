// Stand-in for the legacy service manager engine of the platform: the incident service. State changes, transmutations and updates are written to the data layer; the operations the stand-in does not model throw NotSupportedException.
using System;
using System.Collections.Generic;
using System.Linq;
using Stubs.Data;
using talnerex.ServiceManager.BizLogic.Components;
using talnerex.SPS.Contracts.ServiceManager.DataContracts;
using talnerex.SPS.DataLayer;
using talnerex.SPS.DataLayer.Command;
using Valnonex.Contracts.ServiceManagement.ServiceContracts;

namespace talnerex.ServiceManager.BizLogic.Services
{
    /// <summary>
    /// Accept, pause, close, reopen and withdraw set the common State (SPSCommonClassBase.State: 201 accepted,
    /// 203 paused, 204 closed, 200 new); close and withdraw also write the solution text. Transmute moves each object
    /// from the source type to the target type; Update writes the values it is given on the activity's
    /// SPSActivityClassBase row; IsAlreadyMerged reads SPSActivityClassIncident.ParentMergedIncident.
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

        public void Transmute(TransmutationInfo info)
        {
            Guid target = SPSDataEngineSchemaReader.TypeGetIDFromName(Require(info).TargetTypeName);
            foreach (Guid id in info.ObjectIds ?? new[] { info.ObjectId })
                new Activity(id, info.SourceTypeName).Transmute(target, true);
        }

        public void AddComment(CommentInfo commentInfo) => throw NotModelled();
        public void Edit(EditIncidentsInfo editInfo) => throw NotModelled();
        public void Forward(ForwardIncidentsInfo forwardInfo) => throw NotModelled();
        public void Merge(MergeIncidentsInfo mergeInfo) => throw NotModelled();
        public void TrackWorkingTime(TrackTimeIncidentsInfo trackTimeInfo) => throw NotModelled();

        public void Update(UpdateIncidentInfo updateInfo)
        {
            var command = new UpdateQueryCommand("SPSActivityClassBase", "NewInformationReceived", "@NewInformationReceived AS NewInformationReceived", "[Expression-ObjectID] = @Id");
            command.AsqlParameters.Add("@NewInformationReceived", Require(updateInfo).NewInformationReceived ? 1 : 0);
            command.AsqlParameters.Add("@Id", updateInfo.Id);
            void Set(string column, object value)
            {
                if (Equals(value, Guid.Empty) || Equals(value, 0)) return;
                command.Attributes += ", " + column;
                command.Values += ", @" + column + " AS " + column;
                command.AsqlParameters.Add("@" + column, value);
            }
            Set("SLA", updateInfo.SLA);
            Set("Category", updateInfo.Category);
            Set("Queue", updateInfo.QueueProfile);
            Set("RecipientRole", updateInfo.ResponsibleRole == Guid.Empty && updateInfo.RecalculateResponsibleRole ? ActivityCommon.GetRoleFromCategory(updateInfo.Category) : updateInfo.ResponsibleRole);
            Set("Priority", updateInfo.Priority);
            command.Execute();
        }

        public void Update(TicketTransmutationInfo updateInfo, bool skipRaiseCoRuEvent) => throw NotModelled();
        public IncidentTicketDetailsInfo[] GetIncidentsForMobile(GetIncidentsInfo getIncidentsInfo) => throw NotModelled();
        public QuickCallInfo[] GetQuickCalls(GetQuickCallsInfo info) => throw NotModelled();

        /// <summary>Every quick call is open to every user in the stand-in (no audiences).</summary>
        public string GetUserQuickCallsAudienceWhereExpression(Guid userId) => "1=1";

        public bool IsAlreadyMerged(Guid[] ids)
        {
            var parameters = (ids ?? new Guid[0]).Select((id, i) => new KeyValuePair<string, object>("@id" + i, id)).ToList();
            return parameters.Count > 0 && Convert.ToInt64(SqlDb.Scalar("SELECT COUNT(*) FROM SPSActivityClassIncident WHERE ParentMergedIncident IS NOT NULL AND [Expression-ObjectID] IN ("
                + string.Join(", ", parameters.Select(p => p.Key)) + ")", parameters)) > 0;
        }

        /// <summary>An activity of the given type, moved to another type by <see cref="ActivityTicketCommon.Transmute"/>.</summary>
        private sealed class Activity : ActivityTicketCommon
        {
            public Activity(Guid objectId, string typeName) : base(objectId, typeName)
            {
            }
        }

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
