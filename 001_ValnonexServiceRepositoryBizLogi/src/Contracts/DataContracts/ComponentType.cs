/*
 * Serializable [Flags] enum of component kinds as powers of two (1, 2, 4, 8), so kinds combine
 * bitwise; Activity and BinaryComponent are aliases of Binary (1).
 */
using System;
using System.Runtime.Serialization;

namespace Valnonex.ServiceRepository.Contracts.DataContracts
{
    [DataContract]
    [Flags]
    public enum ComponentType
    {
        [EnumMember] Binary = 1,
        [EnumMember] XamlActivity = 2,
        [EnumMember] WorkflowStepComposition = 4,
        [EnumMember] ServiceRepositoryDrivenWorkflow = 8,
        [EnumMember] Activity = Binary,
        [EnumMember] BinaryComponent = Binary
    }
}
