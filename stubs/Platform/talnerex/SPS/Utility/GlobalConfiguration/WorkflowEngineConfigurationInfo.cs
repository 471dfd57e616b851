// Stand-in for the application platform: workflow engine settings of the global configuration.
using System;

namespace talnerex.SPS.Utility.GlobalConfiguration
{
    public class WorkflowEngineConfigurationInfo : ConfigurationSection
    {
        public string AppServerUrl { get; private set; }
        public string AppServerToken { get; private set; }
        public Guid AppServerTokenUserId { get; private set; }
        public int WorkflowMonitoringLevel { get; private set; }
        public int ActivityLoopLimit { get; private set; }
        public int MonitoringMaxVariableSize { get; private set; }

        public override void Reload()
        {
            AppServerUrl = Text("AppServerUrl", "http://127.0.0.1/");
            AppServerToken = Text("AppServerToken", string.Empty);
            AppServerTokenUserId = Id("AppServerTokenUserId");
            WorkflowMonitoringLevel = Number("WorkflowMonitoringLevel", 1);
            ActivityLoopLimit = Number("ActivityLoopLimit", 1000);
            MonitoringMaxVariableSize = Number("MonitoringMaxVariableSize", 4096);
        }
    }
}
