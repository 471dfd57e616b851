// Stand-in for the application platform: the workflow worker's tracking store (not present here: nothing implements it).
using System;
using System.Collections.Generic;
using Valnonex.Common.Configuration;

namespace Valnonex.Workflows.Contracts.Monitoring
{
    public interface IWorkflowMonitoringPersistence
    {
        void Init(ConnectionConfig connection, object options);

        IEnumerable<WorkflowEventRecord> GetEvents(Guid instanceId);
    }
}
