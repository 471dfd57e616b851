/*
 * Serializable filter for tracked processes: a workflow Guid, an array of accepted states, and
 * From and To bounds that stay null when unset.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Valnonex.ServiceRepository.Contracts.Components.Monitoring
{
    [DataContract]
    public class ProcessTrackingSearchCreteria
    {
        [DataMember]
        public Guid WorkflowId { get; set; }

        [DataMember]
        public ProcessTrackingState[] States { get; set; }

        [DataMember]
        public DateTime? From { get; set; }

        [DataMember]
        public DateTime? To { get; set; }
    }
}
