/*
 * Serializable state record of a workflow process: process, instance, workflow and version Guids,
 * a tracking state with its reason, and input arguments, bookmark name and bookmark arguments held
 * as strings. It also carries a persistence-point flag and a meta-info string.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Valnonex.Workflows.Contracts.Process;

namespace Valnonex.ServiceRepository.Contracts.Components.Monitoring
{
    /// <summary>
    /// Where a workflow process stands, with what is needed to revive it.
    /// </summary>
    [DataContract]
    public class WfProcessStateInfo
    {
        [DataMember]
        public Guid ProcessId { get; set; }

        [DataMember]
        public Guid InstanceId { get; set; }

        [DataMember]
        public Guid WorkflowId { get; set; }

        [DataMember]
        public Guid WorkflowVersionId { get; set; }

        [DataMember]
        public WorkflowProcessTrackingState State { get; set; }

        /// <summary>
        /// StateReason takes WorkflowProcessTrackingStateReason values; a new record holds None (0)
        /// until set.
        /// </summary>
        [DataMember]
        public WorkflowProcessTrackingStateReason StateReason { get; set; }

        /// <summary>
        /// Arguments travel as one string each here, not as typed values.
        /// </summary>
        [DataMember]
        public string InputArguments { get; set; }

        [DataMember]
        public string BookmarkName { get; set; }

        [DataMember]
        public string BookmarkInputArguments { get; set; }

        [DataMember]
        public bool HasPersistencePoint { get; set; }

        [DataMember]
        public string MetaInfo { get; set; }
    }
}
