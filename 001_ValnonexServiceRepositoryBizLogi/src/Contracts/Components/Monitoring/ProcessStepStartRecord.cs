/*
 * Serializable record of a step start: a process Guid, a step Guid, a name, a summary and an event
 * time, all sent as data members.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Valnonex.ServiceRepository.Contracts.Components.Monitoring
{
    [DataContract]
    public class ProcessStepStartRecord
    {
        [DataMember]
        public Guid ProcessId { get; set; }

        [DataMember]
        public Guid VisualStep { get; set; }

        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public string Summary { get; set; }

        [DataMember]
        public DateTime EventTime { get; set; }
    }
}
