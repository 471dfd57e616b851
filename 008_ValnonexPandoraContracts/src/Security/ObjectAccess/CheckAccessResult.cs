/*
 * Gives one object's id and link, plus a HasAccess flag.
 */
using System;
using Newtonsoft.Json;

namespace Valnonex.Pandora.Contracts.Security.ObjectAccess
{
    public class CheckAccessResult
    {
        public Guid ObjectId { get; set; }

        /// <summary>
        /// Newtonsoft.Json skips HasAccess, so it is neither written nor read.
        /// </summary>
        [JsonIgnore]
        public bool HasAccess { get; set; }

        public string ObjectLink { get; set; }
    }
}
