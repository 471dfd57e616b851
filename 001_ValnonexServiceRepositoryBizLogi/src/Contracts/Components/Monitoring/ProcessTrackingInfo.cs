/*
 * Serializable snapshot of one process: its process, workflow and version Guids, a tracking state,
 * start and end times, and an array of step records.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Valnonex.Workflows.Contracts.Process;

namespace Valnonex.ServiceRepository.Contracts.Components.Monitoring
{
    /// <summary>
    /// A tracked process and the steps it went through.
    /// </summary>
    [DataContract]
    public class ProcessTrackingInfo
    {
        [DataMember]
        public Guid ProcessId { get; set; }

        [DataMember]
        public Guid WorkflowId { get; set; }

        [DataMember]
        public Guid WorkflowVersionId { get; set; }

        [DataMember]
        public ProcessTrackingState State { get; set; }

        [DataMember]
        public DateTime Start { get; set; }

        /// <summary>
        /// End is a non-nullable DateTime, so an unset end reads as DateTime.MinValue, not null.
        /// </summary>
        [DataMember]
        public DateTime End { get; set; }

        /// <summary>
        /// No constructor fills this array, so it stays null unless set.
        /// </summary>
        [DataMember]
        public ProcessStepRecord[] ProgressSteps { get; set; }
    }
}
