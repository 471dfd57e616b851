using System.Runtime.Serialization;

namespace Valnonex.Contracts.ServiceManagement
{
    /// <summary>
    /// How an object is related to a workflow process.
    /// </summary>
    [DataContract]
    public enum ProcessObjectRelationType
    {
        [EnumMember] Related = 0,
        [EnumMember] Created = 1,
        [EnumMember] Modified = 2
    }
}
