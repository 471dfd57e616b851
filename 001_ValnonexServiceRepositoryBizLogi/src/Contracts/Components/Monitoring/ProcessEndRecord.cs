/*
 * Data-contract record of a process ending: which process, when, the final tracked state, and
 * optional details, which ProcessTrackingManager keeps unchanged when null.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Valnonex.ServiceRepository.Contracts.Components.Monitoring
{
    [DataContract]
    public class ProcessEndRecord
    {
        [DataMember]
        public Guid ProcessId { get; set; }

        [DataMember]
        public DateTime EventTime { get; set; }

        [DataMember]
        public ProcessTrackingState State { get; set; }

        [DataMember]
        public string Details { get; set; }
    }
}
