/*
 * Serializable tracking event: a record number, a creation time, the event type as an int id and a
 * string, the activity id and name, a state string, fault message and source, and an array of
 * VariableInfo.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Valnonex.ServiceRepository.Contracts.DataContracts
{
    /// <summary>
    /// One tracking event of a workflow instance.
    /// </summary>
    [DataContract]
    public class WorkflowInstanceEvent
    {
        [DataMember]
        public int RecordNumber { get; set; }

        [DataMember]
        public DateTime TimeCreated { get; set; }

        [DataMember]
        public int EventTypeId { get; set; }

        [DataMember]
        public string EventType { get; set; }

        [DataMember]
        public string ActivityId { get; set; }

        [DataMember]
        public string ActivityName { get; set; }

        [DataMember]
        public string State { get; set; }

        /// <summary>
        /// Fault fields are plain strings; no flag in the type marks whether a fault occurred.
        /// </summary>
        [DataMember]
        public string FaultMessage { get; set; }

        [DataMember]
        public string FaultSourceId { get; set; }

        /// <summary>
        /// Nothing initializes this array, so it stays null unless set.
        /// </summary>
        [DataMember]
        public VariableInfo[] Variables { get; set; }
    }
}
