using System.Runtime.Serialization;

namespace Valnonex.ServiceRepository.Contracts.DataContracts
{
    /// <summary>
    /// Where the workflows of an integration context run.
    /// </summary>
    [DataContract]
    public enum WorkflowContextType
    {
        [EnumMember] Server = 0,
        [EnumMember] Client = 1
    }
}
