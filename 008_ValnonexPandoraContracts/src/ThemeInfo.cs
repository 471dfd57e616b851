/*
 * Theme contract in which only ObjectId, Title, Default and IsContrast pass through
 * Newtonsoft.Json. The four [JsonIgnore] members are skipped in both serialization and
 * deserialization.
 */
namespace Valnonex.Pandora.Contracts
{
    using System;

    using Valnonex.Contracts.Common.Security;

    using Newtonsoft.Json;

    public class ThemeInfo
    {
        public Guid ObjectId { get; set; }

        public string Title { get; set; }

        public bool Default { get; set; }

        public bool IsContrast { get; set; }

        [JsonIgnore]
        public Guid FragmentId { get; set; }

        [JsonIgnore]
        public AudienceInfo Audience { get; set; }

        [JsonIgnore]
        public bool Available { get; set; }

        [JsonIgnore]
        public bool Fallback { get; set; }
    }
}
