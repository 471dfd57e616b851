/*
 * Data-contract record of a process start: its ids, workflow version, instance, parent, time, and
 * the input arguments as text. ProcessTrackingManager replaces an empty ProcessId with a new id
 * and stores an empty parent as none.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Valnonex.ServiceRepository.Contracts.Components.Monitoring
{
    [DataContract]
    public class ProcessStartRecord
    {
        [DataMember]
        public Guid ProcessId { get; set; }

        [DataMember]
        public Guid WorkflowId { get; set; }

        [DataMember]
        public Guid WorkflowVersionId { get; set; }

        [DataMember]
        public Guid WorkflowInstanceId { get; set; }

        [DataMember]
        public Guid ParentProcessId { get; set; }

        [DataMember]
        public DateTime EventTime { get; set; }

        [DataMember]
        public string InputArguments { get; set; }
    }
}
