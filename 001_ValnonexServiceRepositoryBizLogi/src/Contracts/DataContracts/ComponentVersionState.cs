/*
 * Serializable version states with explicit values 0 to 3; Protected is 0 and so the default of an
 * unset field.
 */
using System;
using System.Runtime.Serialization;

namespace Valnonex.ServiceRepository.Contracts.DataContracts
{
    [DataContract]
    public enum ComponentVersionState
    {
        [EnumMember] Protected = 0,
        [EnumMember] Committed = 1,
        [EnumMember] Review = 2,
        [EnumMember] Released = 3
    }
}
