/*
 * Declares reading a workflow instance's snapshot, whose id is a string here, and its worker
 * events, which are fetched with an explicit connection string.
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
    public interface IWorkflowSnapshot
    {
        WorkflowSnapshotInfo GetSnapshot(string wfInstanceId);
        IList<WorkflowInstanceEvent> GetWorkerEvents(Guid instanceId, string connectionString);
    }
}
