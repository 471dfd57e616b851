/*
 * Serializable component state with Inactive 0, Active 1 and Activating 2; Activated and
 * Deactivated are aliases with the values of Active and Inactive.
 */
using System;
using System.Runtime.Serialization;

namespace Valnonex.ServiceRepository.Contracts.DataContracts
{
    [DataContract]
    public enum ComponentState
    {
        [EnumMember] Inactive = 0,
        [EnumMember] Active = 1,
        [EnumMember] Activating = 2,
        [EnumMember] Activated = Active,
        [EnumMember] Deactivated = Inactive
    }
}
