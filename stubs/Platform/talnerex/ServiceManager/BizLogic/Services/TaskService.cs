// Stand-in for the legacy service manager engine of the platform: the task service.
using System;
using talnerex.SPS.Contracts.ServiceManager.DataContracts;
using talnerex.SPS.Contracts.ServiceManager.ServiceContracts;
using talnerex.SPS.DataLayer.Command;

namespace talnerex.ServiceManager.BizLogic.Services
{
    /// <summary>
    /// Closing a task sets its common State to Closed and writes the reason and the solution text to its
    /// SPSActivityClassBase fragment (columns ClosingReason, Solution).
    /// </summary>
    public class TaskService : ITaskService
    {
        public void Close(Guid[] taskObjectIds, TaskCloseInfo info)
        {
            if (taskObjectIds == null) throw new ArgumentNullException(nameof(taskObjectIds));
            foreach (Guid id in taskObjectIds)
            {
                var state = new UpdateQueryCommand("SPSCommonClassBase", "State", "@State AS State", "[Expression-ObjectID] = @Id");
                state.AsqlParameters.Add("@State", (int)ActivityStates.Closed);
                state.AsqlParameters.Add("@Id", id);
                state.Execute();
                var solution = new UpdateQueryCommand("SPSActivityClassBase", "ClosingReason, Solution", "@Reason AS ClosingReason, @Solution AS Solution", "[Expression-ObjectID] = @Id");
                solution.AsqlParameters.Add("@Reason", (int)(info?.ClosingReason ?? 0));
                solution.AsqlParameters.Add("@Solution", info?.SolutionHTML);
                solution.AsqlParameters.Add("@Id", id);
                solution.Execute();
            }
        }
    }
}
