/*
 * Serializable argument direction: In, Out or both (InOut), with In as the zero default.
 */
using System;
using System.Runtime.Serialization;

namespace Valnonex.ServiceRepository.Contracts.DataContracts
{
    [DataContract]
    public enum ArgumentDirection
    {
        [EnumMember] In = 0,
        [EnumMember] Out = 1,
        [EnumMember] InOut = 2
    }
}
