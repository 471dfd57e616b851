// Stand-in for the application platform.
using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;

namespace Valnonex.Services.Description.Contracts
{
    /// <summary>Describes a request or response contract: its root descriptor and the types it uses.</summary>
    public class ContractInfo
    {
        public JToken ContractDescriptor { get; set; }
    
        public Dictionary<string, JToken> UsedTypes { get; set; } = new Dictionary<string, JToken>();
    }
}
