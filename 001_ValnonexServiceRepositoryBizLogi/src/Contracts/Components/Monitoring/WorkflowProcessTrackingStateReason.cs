/*
 * Serializable reasons for a tracking state with explicit values 0 to 4; None is 0 and so the
 * default of any unset field.
 */
using System;
using System.Runtime.Serialization;

namespace Valnonex.ServiceRepository.Contracts.Components.Monitoring
{
    [DataContract]
    public enum WorkflowProcessTrackingStateReason
    {
        [EnumMember] None = 0,
        [EnumMember] Persisted = 1,
        [EnumMember] AbortedByApp = 2,
        [EnumMember] UserTerminated = 3,
        [EnumMember] SuspendedByFactory = 4
    }
}
