/*
 * Declares how workflows are started and described. It covers a workflow with arguments and
 * optional multi-valued parameters, a subworkflow, and a workflow action over objects. It also
 * covers reanimating instances, aborted ones too when asked, and getting a workflow's operation
 * descriptor.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Valnonex.ServiceRepository.Contracts.DataContracts;
using Valnonex.ServiceRepository.Contracts;
using Valnonex.ServiceRepository.Contracts.Components.Monitoring;
using Valnonex.ServiceRepository.Contracts.Workflows;
using Valnonex.Contracts.Common;
using Valnonex.Services.Description.Contracts;

namespace Valnonex.ServiceRepository.Contracts.Components
{
    public interface IWorkflowManager
    {
        StartAsyncOperationResult StartWorkflow(Guid workflowId, object arguments, IEnumerable<KeyValuePair<string, IEnumerable<string>>> parameters = null);
        void WorkflowProcessReanimate(Guid[] workflowInstanceIds, bool reanimateAborted);
        Guid StartSubWorkflow(StartSubWorkflowData subWfData);
        StartAsyncOperationResult StartWorkflowAction(Guid actionId, Dictionary<Guid, string> objects);
        OperationDescriptor GetWorkflowDescriptor(Guid workflowId);
    }
}
