/*
 * Extends the operation descriptor with service identity, hosting and publication data. One
 * constructor copies an existing descriptor and attaches a service id and name, and another builds
 * one from a numeric method code and JSON contract strings. Equals, GetHashCode and UniqKey
 * combine the same four fields (action, HTTP method, route template, implementation type), so
 * instances matching on those four count as the same operation in hashed collections.
 */
#nullable disable
using Valnonex.Common.Json;
using Valnonex.Services.Description.Contracts;
using System;

#nullable disable
namespace Valnonex.Pandora.Contracts
{
    public class OperationDescriptorEx : OperationDescriptor
    {
        public string ImplementationType;
        public bool IsPublished;
        public long TimeStamp;

        /// <summary>
        /// Copies the shown descriptor fields one by one; members declared here, such as BaseUrl,
        /// Timeout and IsPublished, are not set and keep their defaults.
        /// </summary>
        public OperationDescriptorEx(
            OperationDescriptor operation,
            Guid serviceId,
            string serviceName)
        {
            this.ServiceName = serviceName;
            this.ServiceId = serviceId;
            this.ServiceObjId = operation.ServiceObjId;
            this.ActionName = operation.ActionName;
            this.Documentation = operation.Documentation;
            this.RequestContract = operation.RequestContract;
            this.ResponseContract = operation.ResponseContract;
            this.RelativePath = operation.RelativePath;
            this.RouteTemplate = operation.RouteTemplate;
            this.SupportedOperation = operation.SupportedOperation;
            this.HttpMethod = operation.HttpMethod;
            this.ReturnType = operation.ReturnType;
        }

        public OperationDescriptorEx()
        {
        }

        public OperationDescriptorEx(
            int type,
            string requestContract,
            string responseContract)
        {
            // The numeric type is passed to SetHttpMethodCode, and a null contract string leaves
            // that contract null instead of being parsed from JSON.
            this.SetHttpMethodCode(type);
            this.RequestContract = requestContract == null ? (ContractInfo) null : requestContract.FromJson<ContractInfo>();
            this.ResponseContract = responseContract == null ? (ContractInfo) null : responseContract.FromJson<ContractInfo>();
        }

        public Guid ServiceId { get; set; }

        public string BaseUrl { get; set; }

        public bool RunOnWorker { get; set; }

        public string RequestContractJson { get; set; }

        public int? Timeout { get; set; }

        /// <summary>The operation runs a stored script instead of a compiled method.</summary>
        public bool IsScripted { get; set; }

        /// <summary>The response is sent as plain text rather than JSON.</summary>
        public bool ResponsePlainText { get; set; }

        /// <summary>The route prefix of the operation's service.</summary>
        public string ServiceRoutePrefix { get; set; }

        public override bool Equals(object obj)
        {
            return obj is OperationDescriptorEx other && this.Equals(other);
        }

        protected bool Equals(OperationDescriptorEx other)
        {
            // object.Equals lets two null fields compare equal without throwing; the other
            // members, including ServiceId and TimeStamp, play no part.
            return object.Equals(this.ActionName, other.ActionName) && object.Equals(this.HttpMethod, other.HttpMethod) && object.Equals(this.RouteTemplate, other.RouteTemplate) && object.Equals(this.ImplementationType, other.ImplementationType);
        }

        /// <summary>
        /// Joins the Equals fields as route:action:implementation:method and lowercases the result,
        /// so route "Api/Items", action "Get", implementation "Svc" and method "GET" give
        /// "api/items:get:svc:get"; a null field leaves an empty segment.
        /// </summary>
        public string UniqKey => string.Format("{0}:{1}:{2}:{3}", (object) this.RouteTemplate, (object) this.ActionName, (object) this.ImplementationType, (object) this.HttpMethod).ToLower();

        public override int GetHashCode()
        {
            // Mixes the same four fields with multiply-by-397 and XOR, using 0 for null, so
            // instances that are equal under Equals hash alike.
            int hashCode = this.ImplementationType?.GetHashCode() ?? 0;
            hashCode = hashCode * 397 ^ (this.ActionName?.GetHashCode() ?? 0);
            hashCode = hashCode * 397 ^ (this.HttpMethod?.GetHashCode() ?? 0);
            hashCode = hashCode * 397 ^ (this.RouteTemplate?.GetHashCode() ?? 0);
            return hashCode;
        }
    }
}
