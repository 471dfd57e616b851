// Stand-in for the legacy service manager engine of the platform: a problem (SPSActivityTypeGroupTicket object).
using System;
using talnerex.SPS.Contracts.ServiceManager.DataContracts;
using talnerex.SPS.DataLayer.Command;
using Valnonex.Contracts.ServiceManagement.DataContracts;

namespace talnerex.ServiceManager.BizLogic.Components
{
    /// <summary>
    /// Closing sets the common State to Closed and writes the solution (SPSActivityClassBase.Solution); merging
    /// points each merged problem's ParentMergedProblem at this one and closes it. The mail flags are kept (the
    /// stand-in sends no mail).
    /// </summary>
    public class ActivityProblem
    {
        public ActivityProblem(Guid objectId)
        {
            ObjectId = objectId;
        }

        public Guid ObjectId { get; }
        public bool SendMailToAttachedUsers { get; set; }
        public bool SendMailToInitiator { get; set; }
        public bool InformFurtherUsers { get; set; }

        public void Close(ProblemCloseInfo info) => Close(ObjectId, info?.SolutionHTML);

        public void MergeWith(MergeProblemsInfo info)
        {
            foreach (Guid id in info.ObjectIds)
            {
                if (id == ObjectId) continue;
                var parent = new UpdateQueryCommand("SPSActivityClassBase", "ParentMergedProblem", "@Parent AS ParentMergedProblem", "[Expression-ObjectID] = @Id");
                parent.AsqlParameters.Add("@Parent", ObjectId);
                parent.AsqlParameters.Add("@Id", id);
                parent.Execute();
                Close(id, null);
            }
        }

        private static void Close(Guid id, string solution)
        {
            var state = new UpdateQueryCommand("SPSCommonClassBase", "State", "@State AS State", "[Expression-ObjectID] = @Id");
            state.AsqlParameters.Add("@State", (int)ActivityStates.Closed);
            state.AsqlParameters.Add("@Id", id);
            state.Execute();
            if (solution == null) return;
            var text = new UpdateQueryCommand("SPSActivityClassBase", "Solution", "@Solution AS Solution", "[Expression-ObjectID] = @Id");
            text.AsqlParameters.Add("@Solution", solution);
            text.AsqlParameters.Add("@Id", id);
            text.Execute();
        }
    }
}
