/*
 * Data-contract tree of processes: each node holds its process id, its workflow instance id, its
 * state as the engine sees it, and its child processes as nodes of the same shape.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Valnonex.Workflows.Contracts.Process;

namespace Valnonex.ServiceRepository.Contracts.Components.Monitoring
{
    /// <summary>
    /// A process with its child processes.
    /// </summary>
    [DataContract]
    public class ProcessHierarchyInfo
    {
        [DataMember]
        public Guid ProcessId { get; set; }

        [DataMember]
        public Guid WorkflowInstanceId { get; set; }

        [DataMember]
        public WorkflowProcessTrackingState State { get; set; }

        [DataMember]
        public ProcessHierarchyInfo[] ChildProcesses { get; set; }
    }
}
