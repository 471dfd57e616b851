/*
 * Data contracts for calls to the distribution server's Core Service, serialized by the
 * DataContractSerializer under one XML namespace. Most requests pair a SessionContext token with
 * CoreObject or CoreObjectFilter arrays, while TokenRequest carries Credentials instead. Responses
 * report a ResponseStatusCode and a fault reason, and the object calls also return FailedObject
 * entries, each an id with its message. No member sets IsRequired or Order, so a member missing
 * from a message keeps its default, such as null or 0.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Valnonex.UEMConsole.Common.EmpirumCoreService
{
    // Data contracts of the distribution server's Core Service (generated-proxy style), only the
    // members the module sends or reads.

    public static class CoreServiceNamespace
    {
        /// <summary>
        /// Every contract here takes its XML namespace from this constant, so it must equal the
        /// namespace the service uses, or the serializer will not recognize the elements.
        /// </summary>
        public const string Value = "urn:valnonex:uem:coreservice";
    }

    /// <summary>
    /// Status of a Core Service answer. Names the callers use for the same status share one value.
    /// </summary>
    [DataContract(Namespace = CoreServiceNamespace.Value)]
    public enum ResponseStatusCode
    {
        /// <summary>
        /// Only members marked [EnumMember] belong to the data contract. The unmarked aliases below
        /// compile to the same numbers, so a received Success equals Ok and ok, and Error and
        /// GeneralError both equal GeneralFailure.
        /// </summary>
        [EnumMember] Success = 0,
        ok = Success,
        Ok = Success,
        [EnumMember] PartialSuccess = 1,
        Warning = PartialSuccess,
        [EnumMember] GeneralFailure = 2,
        Error = GeneralFailure,
        GeneralError = GeneralFailure,
        [EnumMember] InvalidInputData = 3,
        [EnumMember] BusinessLogicFault = 4,
        [EnumMember] Exception = 5,
        [EnumMember] EndpointError = 6,
        [EnumMember] MasterError = 7
    }

    /// <summary>
    /// DistributionOption sends these as an array, so one option can carry several commands.
    /// </summary>
    [DataContract(Namespace = CoreServiceNamespace.Value)]
    public enum DistributionCommand
    {
        [EnumMember] Collect = 0,
        [EnumMember] LocalInstall = 1,
        [EnumMember] Uninstall = 2,
        [EnumMember] UserCanPostpone = 3
    }

    [DataContract(Namespace = CoreServiceNamespace.Value)]
    public class CoreObject
    {
        [DataMember] public string ObjectId { get; set; }
        [DataMember] public string ObjectType { get; set; }
        [DataMember] public string Name { get; set; }
        [DataMember] public string ParentObjectId { get; set; }
        /// <summary>
        /// CustomProps holds further attributes as strings and may be null, so check it before any
        /// lookup.
        /// </summary>
        [DataMember] public Dictionary<string, string> CustomProps { get; set; }
    }

    /// <summary>
    /// Sent in CoreFilterRequest and returned in CoreFilterResponse. Besides the CoreObject fields
    /// it carries FilterProps and a CoreObject array in FilteredObjects.
    /// </summary>
    [DataContract(Namespace = CoreServiceNamespace.Value)]
    public class CoreObjectFilter
    {
        [DataMember] public string ObjectId { get; set; }
        [DataMember] public string ObjectType { get; set; }
        [DataMember] public string Name { get; set; }
        [DataMember] public string ParentObjectId { get; set; }
        [DataMember] public Dictionary<string, string> CustomProps { get; set; }
        [DataMember] public Dictionary<string, string> FilterProps { get; set; }
        [DataMember] public CoreObject[] FilteredObjects { get; set; }
    }

    /// <summary>
    /// Returned in FailedObjects of CoreResponse and CoreFilterResponse, so a caller can tell which
    /// object ids failed and why.
    /// </summary>
    [DataContract(Namespace = CoreServiceNamespace.Value)]
    public class FailedObject
    {
        [DataMember] public string ObjectId { get; set; }
        [DataMember] public string ErrorMessage { get; set; }
    }

    /// <summary>
    /// Every request type here carries this token except TokenRequest, whose Credentials take its
    /// place.
    /// </summary>
    [DataContract(Namespace = CoreServiceNamespace.Value)]
    public class SessionContext
    {
        [DataMember] public string Token { get; set; }
    }

    [DataContract(Namespace = CoreServiceNamespace.Value)]
    public class Credentials
    {
        [DataMember] public string Domain { get; set; }
        [DataMember] public string UserName { get; set; }
        [DataMember] public string Password { get; set; }
        [DataMember] public string ComputerName { get; set; }
        [DataMember] public string LoggedInUserName { get; set; }
    }

    [DataContract(Namespace = CoreServiceNamespace.Value)]
    public class TokenRequest
    {
        [DataMember] public Credentials Credentials { get; set; }
    }

    [DataContract(Namespace = CoreServiceNamespace.Value)]
    public class GetClientIDRequest
    {
        [DataMember] public SessionContext SessionContext { get; set; }
        [DataMember] public string Domain { get; set; }
        [DataMember] public string Name { get; set; }
    }

    [DataContract(Namespace = CoreServiceNamespace.Value)]
    public class GetClientIDResponse
    {
        [DataMember] public ResponseStatusCode StatusCode { get; set; }
        [DataMember] public string FaultReason { get; set; }
        /// <summary>
        /// ClientID is a plain int, so a response without it deserializes as 0. Read StatusCode
        /// before trusting the id.
        /// </summary>
        [DataMember] public int ClientID { get; set; }
    }

    [DataContract(Namespace = CoreServiceNamespace.Value)]
    public class CoreRequest
    {
        [DataMember] public SessionContext SessionContext { get; set; }
        [DataMember] public CoreObject[] RequestObjects { get; set; }
    }

    [DataContract(Namespace = CoreServiceNamespace.Value)]
    public class ActionCoreRequest
    {
        [DataMember] public SessionContext SessionContext { get; set; }
        [DataMember] public CoreObject[] RequestObjects { get; set; }
        [DataMember] public string ActionType { get; set; }
        [DataMember] public Dictionary<string, string> ActionProps { get; set; }
    }

    [DataContract(Namespace = CoreServiceNamespace.Value)]
    public class CoreAssignmentRequest
    {
        [DataMember] public SessionContext SessionContext { get; set; }
        [DataMember] public CoreObject[] RequestObjects { get; set; }
        [DataMember] public CoreObject TargetObject { get; set; }
    }

    [DataContract(Namespace = CoreServiceNamespace.Value)]
    public class CoreFilterRequest
    {
        [DataMember] public SessionContext SessionContext { get; set; }
        [DataMember] public CoreObjectFilter[] RequestObjects { get; set; }
    }

    [DataContract(Namespace = CoreServiceNamespace.Value)]
    public class CoreResponse
    {
        /// <summary>
        /// StatusCode is 0, which is Success, whenever a message leaves it out, since that is the
        /// enum's zero value; the same holds for the other responses.
        /// </summary>
        [DataMember] public ResponseStatusCode StatusCode { get; set; }
        [DataMember] public string FaultReason { get; set; }
        [DataMember] public CoreObject[] ResponseObjects { get; set; }
        [DataMember] public FailedObject[] FailedObjects { get; set; }
    }

    [DataContract(Namespace = CoreServiceNamespace.Value)]
    public class CoreFilterResponse
    {
        [DataMember] public ResponseStatusCode StatusCode { get; set; }
        [DataMember] public string FaultReason { get; set; }
        [DataMember] public CoreObjectFilter[] ResponseObjects { get; set; }
        [DataMember] public FailedObject[] FailedObjects { get; set; }
    }

    [DataContract(Namespace = CoreServiceNamespace.Value)]
    public class DistributionOption
    {
        [DataMember] public string ScheduleString { get; set; }
        [DataMember] public bool Wol { get; set; }
        /// <summary>
        /// RevokeCount and RevokeDate are nullable, so leaving them null stays distinct from 0 or
        /// DateTime.MinValue.
        /// </summary>
        [DataMember] public int? RevokeCount { get; set; }
        [DataMember] public DateTime? RevokeDate { get; set; }
        [DataMember] public DistributionCommand[] Commands { get; set; }
        [DataMember] public bool ApplyToChildElements { get; set; }
    }

    [DataContract(Namespace = CoreServiceNamespace.Value)]
    public class DistributionOptionRequest
    {
        [DataMember] public SessionContext SessionContext { get; set; }
        [DataMember] public string GroupId { get; set; }
        [DataMember] public DistributionOption Options { get; set; }
    }

    [DataContract(Namespace = CoreServiceNamespace.Value)]
    public class DistributionOptionResponse
    {
        [DataMember] public ResponseStatusCode StatusCode { get; set; }
        [DataMember] public string FaultReason { get; set; }
    }
}
