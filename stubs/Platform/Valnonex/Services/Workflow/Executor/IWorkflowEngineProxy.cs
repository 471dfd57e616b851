// Stand-in for the application platform: the engine's handle to start, restart or resume runs of one workflow.
using System;
using Valnonex.ServiceRepository.Contracts;
using Valnonex.Workflows.Contracts;

namespace Valnonex.Services.Workflow.Executor
{
    public interface IWorkflowEngineProxy
    {
        Guid StartSubWorkflow(IWorkflowArgument[] arguments, ObjectReference[] relatedObjects, string callback);

        void RestartWorkflow(Guid processId, IWorkflowArgument[] arguments, Guid versionId);

        void ResumeWorkflow(Guid instanceId, Guid processId, string bookmarkName, object argument);
    }
}
