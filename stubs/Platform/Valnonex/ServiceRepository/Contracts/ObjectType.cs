// Stand-in for the application platform: a service repository contract type the workflow engine stand-in shares with part 001.
using System.Runtime.Serialization;

namespace Valnonex.ServiceRepository.Contracts
{
    /// <summary>
    /// What kind of object an <see cref="ObjectReference"/> points at.
    /// </summary>
    [DataContract]
    public enum ObjectType
    {
        [EnumMember] Entity = 0,
        [EnumMember] Fragment = 1
    }
}
