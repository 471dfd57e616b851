/*
 * Error codes for repository assembly operations. Numbering starts at 1, so the value 0 matches no
 * member.
 */
using System;
using System.Runtime.Serialization;

namespace Valnonex.ServiceRepository.Contracts.Faults
{
    [DataContract]
    public enum RepositoryAssemblyOperationErrorCode
    {
        [EnumMember] AssemblyNotFound = 1,
        [EnumMember] AssemblyInvalid = 2
    }
}
