// Stand-in for the application platform.
using System;
using System.Net.Http;

namespace Valnonex.Services.Description.Contracts
{
    /// <summary>One operation of a described web service.</summary>
    public class OperationDescriptor
    {
        private static readonly string[] HttpMethods = { "GET", "POST", "PUT", "DELETE", "PATCH" };
    
        public Guid Id { get; set; }
        public string ServiceName { get; set; }
        public Guid ServiceObjId { get; set; }
        public string ActionName { get; set; }
        public string Documentation { get; set; }
        public ContractInfo RequestContract { get; set; }
        public ContractInfo ResponseContract { get; set; }
        public string RelativePath { get; set; }
        public string RouteTemplate { get; set; }
        public OperationType SupportedOperation { get; set; }
        public string HttpMethod { get; set; }
        public string ReturnType { get; set; }
        /// <summary>True for an operation callable without the service's own audience.</summary>
        public bool IsPublic { get; set; }
    
        /// <summary>Code 0..4 stands for GET, POST, PUT, DELETE, PATCH; the code is kept as text.</summary>
        public void SetHttpMethodCode(int code) => HttpMethod = code.ToString();
    
        /// <summary>Reads HttpMethod either as a code or as a method name; -1 when neither.</summary>
        public int GetHttpMethodCode()
        {
            if (int.TryParse(HttpMethod, out var code)) return code;
            return Array.FindIndex(HttpMethods, m => string.Equals(m, HttpMethod, StringComparison.OrdinalIgnoreCase));
        }
    }
}
