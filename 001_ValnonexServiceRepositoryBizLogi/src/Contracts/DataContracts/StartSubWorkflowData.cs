using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Valnonex.Workflows.Contracts.Monitoring;

namespace Valnonex.ServiceRepository.Contracts.DataContracts
{
    /// <summary>
    /// A sub-workflow a running workflow starts: which version, its arguments (JSON) and where to report back.
    /// </summary>
    [DataContract]
    public class StartSubWorkflowData
    {
        [DataMember]
        public string WorkflowName { get; set; }

        [DataMember]
        public Guid WorkflowId { get; set; }

        [DataMember]
        public Guid VersionId { get; set; }

        [DataMember]
        public WorkflowMonitoringLevel MonitoringLevel { get; set; }

        [DataMember]
        public string BinariesHash { get; set; }

        [DataMember]
        public string Arguments { get; set; }

        [DataMember]
        public ObjectReference[] RelatedObjects { get; set; }

        [DataMember]
        public string Callback { get; set; }
    }
}
