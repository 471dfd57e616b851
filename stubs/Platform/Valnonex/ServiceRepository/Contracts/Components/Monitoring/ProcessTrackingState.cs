// Stand-in for the application platform: a service repository contract type the workflow engine stand-in shares with part 001.
using System;
using System.Runtime.Serialization;

namespace Valnonex.ServiceRepository.Contracts.Components.Monitoring
{
    /// <summary>
    /// The tracked state of a process (stored in PLSLProcessInstanceClassBase.State): completed (2)
    /// ends well; canceled, terminated and stopped (4, 8, 16) end as failed.
    /// </summary>
    [DataContract]
    public enum ProcessTrackingState
    {
        [EnumMember] Started = 1,
        [EnumMember] Completed = 2,
        [EnumMember] Canceled = 4,
        [EnumMember] Terminated = 8,
        [EnumMember] Stopped = 16,
        [EnumMember] Suspended = 32,
        [EnumMember] Closed = 64
    }
}
