/*
 * Serializable record pairing a process Guid with an event time and a free-text reason; all three
 * are data members.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Valnonex.ServiceRepository.Contracts.Components.Monitoring
{
    [DataContract]
    public class ProcessSuspendRecord
    {
        [DataMember]
        public Guid ProcessId { get; set; }

        [DataMember]
        public DateTime EventTime { get; set; }

        [DataMember]
        public string Reason { get; set; }
    }
}
