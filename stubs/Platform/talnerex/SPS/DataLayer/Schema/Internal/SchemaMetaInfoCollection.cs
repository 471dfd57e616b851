// Stand-in for the application platform: the meta information of a schema item, by key (without case).
using System;
using System.Collections.Generic;

namespace talnerex.SPS.DataLayer.Schema.Internal
{
    public class SchemaMetaInfoCollection : Dictionary<string, SchemaMetaInfo>
    {
        public SchemaMetaInfoCollection() : base(StringComparer.OrdinalIgnoreCase) { }

        /// <summary>The value text of a key.</summary>
        public bool TryGetValue(string key, out string value)
        {
            bool found = base.TryGetValue(key, out SchemaMetaInfo info);
            value = info?.Value;
            return found;
        }
    }
}
