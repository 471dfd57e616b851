// Stand-in for the application platform: one import sequence an activation task refers to; members it does not name are kept as read.
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Valnonex.Contracts.GDIE.DataContracts
{
    public class ImportSequenceDto
    {
        public Guid SequenceID { get; set; }

        [JsonExtensionData]
        public IDictionary<string, JToken> OtherValues { get; set; }
    }
}
