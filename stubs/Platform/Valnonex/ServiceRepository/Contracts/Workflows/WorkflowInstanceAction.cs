// Stand-in for the application platform: a service repository contract type the workflow engine stand-in shares with part 001.
using System;
using System.Runtime.Serialization;

namespace Valnonex.ServiceRepository.Contracts.Workflows
{
    [DataContract]
    public enum WorkflowInstanceAction
    {
        [EnumMember] Cancel = 0,
        [EnumMember] Terminate = 1,
        [EnumMember] Suspend = 2,
        [EnumMember] Resume = 3
    }
}
