using System;
using System.Data;
using Valnonex.Services.Workflow.Executor;
using Valnonex.ServiceRepository.Contracts.Components;
using Valnonex.Workflows.Contracts.Monitoring;

namespace Valnonex.ServiceRepository.BizLogic.Components
{
    /// <summary>
    /// Makes engine handles for a workflow instance or a workflow, by the names and versions the
    /// repository stores for them.
    /// </summary>
    public class WorkflowEngineFactory
    {
        private readonly IDbProvider _dbProvider;
        private readonly IWorkflowFactoryActivator _activator;

        public WorkflowEngineFactory(IDbProvider dbProvider, IWorkflowFactoryActivator activator)
        {
            _dbProvider = dbProvider;
            _activator = activator;
        }

        /// <summary>The handle for the workflow a process instance (by its instance id) runs.</summary>
        public IWorkflowEngineProxy Create(Guid instanceId)
        {
            var data = _dbProvider.GetData("PLSLWorkflowProcessInstanceClassBase", "Workflow.[Expression-ObjectID] AS WorkflowId", "InstanceID = @InstanceId", ("@InstanceId", instanceId));
            if (data.Rows.Count == 0)
            {
                throw new InvalidOperationException($"Workflow instance '{instanceId}' not found");
            }
            return CreateByWorkflow((Guid)data.Rows[0]["WorkflowId"]);
        }

        /// <summary>The handle for the released (else current) version of a workflow.</summary>
        public IWorkflowEngineProxy CreateByWorkflow(Guid workflowId)
        {
            DataTable data = _dbProvider.GetData("PLSLXamlComponentClassBase", "T(PLSLComponentClassBase).Name AS Name, ReleasedVersion AS ReleasedVersion, CurrentVersion AS CurrentVersion",
                "[Expression-ObjectID] = @WorkflowId", ("@WorkflowId", workflowId));
            if (data.Rows.Count == 0)
            {
                throw new InvalidOperationException($"Workflow with ID = '{workflowId}' not found");
            }
            DataRow row = data.Rows[0];
            Guid versionId = row["ReleasedVersion"] is Guid released ? released : row["CurrentVersion"] is Guid current ? current : Guid.Empty;
            return _activator.Create((string)row["Name"], versionId, workflowId, WorkflowMonitoringLevel.Minimal, null);
        }
    }
}
