// Stand-in for the application platform: a service repository contract type the workflow engine stand-in shares with part 001.
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Valnonex.ServiceRepository.Contracts.Components.Monitoring;

namespace Valnonex.ServiceRepository.Contracts.Workflows
{
    [DataContract]
    public class WorkflowInstanceDescriptor
    {
        [DataMember]
        public Guid Id { get; set; }

        [DataMember]
        public Guid InstanceId { get; set; }

        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public ProcessTrackingState State { get; set; }
    }
}
