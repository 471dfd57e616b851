using System.Runtime.Serialization;

namespace Valnonex.ServiceRepository.Contracts.Components.Monitoring
{
    /// <summary>
    /// How a workflow instance ended.
    /// </summary>
    [DataContract]
    public enum ProcessResult
    {
        [EnumMember] Completed = 0,
        [EnumMember] Terminated = 1,
        [EnumMember] Aborted = 2,
        [EnumMember] Error = 3
    }
}
