// Stand-in for the application platform: runs management actions on workflow instances in the engine.
using System;
using System.Collections.Generic;
using Valnonex.Workflows.Contracts.Process;

namespace Valnonex.ServiceRepository.Contracts.Workflows
{
    public interface IWorkflowInstanceExecuter
    {
        void Execute(WorkflowInstanceAction action, WorkflowInstanceDescriptor instance);

        /// <summary>Removes the engine's data (persisted state) of the given workflow processes.</summary>
        void CleanUp(List<KeyValuePair<Guid, WorkflowProcessTrackingState>> processes);
    }
}
