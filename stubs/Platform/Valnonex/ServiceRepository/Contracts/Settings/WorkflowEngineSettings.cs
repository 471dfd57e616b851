// Stand-in for the application platform: workflow engine settings of the global configuration.
using System;

namespace Valnonex.ServiceRepository.Contracts.Settings
{
    public class WorkflowEngineSettings
    {
        public string AppServerUrl { get; set; }
        public string AppServerToken { get; set; }
        public Guid AppServerTokenUserId { get; set; }
        public Valnonex.Workflows.Contracts.Monitoring.WorkflowMonitoringLevel WorkflowMonitoringLevel { get; set; }
        public int ActivityLoopLimit { get; set; }
        public int MonitoringMaxVariableSize { get; set; }
    }
}
