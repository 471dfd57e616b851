// Stand-in for the application platform: a service repository contract type the workflow engine stand-in shares with part 001.
using System;
using System.Runtime.Serialization;

namespace Valnonex.ServiceRepository.Contracts.Components.Monitoring
{
    [DataContract]
    public enum ProcessTrackingState
    {
        [EnumMember] Started = 0,
        [EnumMember] Completed = 1,
        [EnumMember] Suspended = 2,
        [EnumMember] Canceled = 3,
        [EnumMember] Terminated = 4,
        [EnumMember] Stopped = 5,
        [EnumMember] Closed = 6
    }
}
