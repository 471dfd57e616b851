/*
 * Data-contract values for an activation outcome: None (0), Sucess (1) and Failed (2).
 */
using System;
using System.Runtime.Serialization;

namespace Valnonex.ServiceRepository.Contracts.Components.Monitoring
{
    [DataContract]
    public enum ProcessActivationState
    {
        [EnumMember] None = 0,
        [EnumMember] Sucess = 1,
        [EnumMember] Failed = 2
    }
}
