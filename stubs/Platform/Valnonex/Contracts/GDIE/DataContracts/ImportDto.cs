// Stand-in for the application platform: the parameters of a data import (GDIE) activation task; members it does not name are kept as read.
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Valnonex.Contracts.GDIE.DataContracts
{
    public class ImportDto
    {
        /// <summary>The import sequences the task runs.</summary>
        public List<ImportSequenceDto> SequenceList { get; set; }

        [JsonExtensionData]
        public IDictionary<string, JToken> OtherValues { get; set; }
    }
}
