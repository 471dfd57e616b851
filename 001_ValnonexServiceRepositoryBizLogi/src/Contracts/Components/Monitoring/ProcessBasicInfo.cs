/*
 * Summary of one process as a process search returns it: its id, workflow, name, tracked state,
 * and start and end times. ProcessTrackingManager leaves End at its default while it is unset.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Valnonex.ServiceRepository.Contracts.Components.Monitoring
{
    [DataContract]
    public class ProcessBasicInfo
    {
        [DataMember]
        public Guid ProcessId { get; set; }

        [DataMember]
        public Guid WorkflowId { get; set; }

        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public ProcessTrackingState State { get; set; }

        [DataMember]
        public DateTime Start { get; set; }

        [DataMember]
        public DateTime End { get; set; }
    }
}
