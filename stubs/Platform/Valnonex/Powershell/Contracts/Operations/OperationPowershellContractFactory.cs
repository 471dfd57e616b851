// Stand-in for the application platform.
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Valnonex.Powershell.Contracts.Operations.TypeMapper;
using Valnonex.Services.Description.Contracts;

namespace Valnonex.Powershell.Contracts.Operations
{
    /// <summary>
    /// The request and response contracts (JSON of ContractInfo) of a scripted operation: the request
    /// type "RequestContract" holds one property a script parameter (Source set for body parameters),
    /// the response is the mapped return type ("[T]" for an array), none for a void script.
    /// </summary>
    public static class OperationPowershellContractFactory
    {
        public static (string requestContract, string responseContract) CreateContracts(IPowershellParamParser parser, string returnType, bool isArray)
        {
            var properties = new JObject();
            foreach (var parameter in parser.Parameters)
            {
                var property = new JObject
                {
                    ["Type"] = new PowershellMapper(parameter.Type ?? "string").ContractType,
                    ["Required"] = parameter.Mandatory,
                    ["Location"] = parameter.Location
                };
                if (parameter.Location.Equals("Body", System.StringComparison.OrdinalIgnoreCase)) property["Source"] = true;
                properties[parameter.Name] = property;
            }

            var request = new ContractInfo { ContractDescriptor = new JObject { ["Type"] = "RequestContract" } };
            request.UsedTypes["RequestContract"] = new JObject { ["Descriptor"] = properties };

            var mapper = new PowershellMapper(returnType);
            var response = new ContractInfo
            {
                ContractDescriptor = new JObject { ["Type"] = isArray && !mapper.IsVoid() ? "[" + mapper.ContractType + "]" : mapper.ContractType }
            };
            return (JsonConvert.SerializeObject(request), JsonConvert.SerializeObject(response));
        }
    }
}
