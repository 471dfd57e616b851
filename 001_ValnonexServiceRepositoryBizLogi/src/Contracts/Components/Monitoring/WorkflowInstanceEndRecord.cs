using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Valnonex.ServiceRepository.Contracts.Components.Monitoring
{
    /// <summary>
    /// What the engine reports when a workflow instance ends.
    /// </summary>
    [DataContract]
    public class WorkflowInstanceEndRecord
    {
        [DataMember]
        public Guid ProcessId { get; set; }

        [DataMember]
        public Guid WorklowInstanceId { get; set; }

        [DataMember]
        public ProcessResult Result { get; set; }

        [DataMember]
        public string Details { get; set; }
    }
}
