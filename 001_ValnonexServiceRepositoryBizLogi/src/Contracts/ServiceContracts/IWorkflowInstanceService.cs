/*
 * Declares batch control of workflow instances, where cancel, terminate, suspend and resume take
 * arrays of ids, plus progress and related-object queries per process id. GetInstances takes
 * workflow ids and returns Guids.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Valnonex.ServiceRepository.Contracts;
using Valnonex.ServiceRepository.Contracts.DataContracts;
using Valnonex.ServiceRepository.Contracts.Components.Monitoring;
using Valnonex.ServiceRepository.Contracts.Workflows;

namespace Valnonex.ServiceRepository.Contracts.ServiceContracts
{
    public interface IWorkflowInstanceService
    {
        void Cancel(System.Guid[] selectedObjects);
        void Terminate(Guid[] selectedObjects);
        void Suspend(Guid[] selectedObjects);
        void Resume(Guid[] selectedObjects);
        ProgressStep[] GetSteps(Guid processId);
        ProgressStep[] GetProcess(Guid processId);
        ProcessRelatedObject[] GetRelationObjects(Guid processId);
        Guid[] GetInstances(Guid[] workflowIds);
    }
}
