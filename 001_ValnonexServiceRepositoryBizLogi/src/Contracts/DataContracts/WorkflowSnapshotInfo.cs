using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Valnonex.ServiceRepository.Contracts.DataContracts
{
    /// <summary>
    /// A workflow instance with its workflow, version and tracking events.
    /// </summary>
    [DataContract]
    public class WorkflowSnapshotInfo
    {
        [DataMember]
        public Guid InstanceId { get; set; }

        [DataMember]
        public Guid ComponentId { get; set; }

        [DataMember]
        public Guid VersionId { get; set; }

        [DataMember]
        public WorkflowInstanceEvent[] Events { get; set; }
    }
}
