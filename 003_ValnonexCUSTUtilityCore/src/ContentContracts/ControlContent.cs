/*
 * Deserializes a JSON control tree and gathers the GUIDs that its label properties point to. The
 * public FindIDs parses the text, and the private overload walks each node's Properties and then
 * recurses into Items depth-first. Both write into one shared HashSet, so a GUID referenced many
 * times appears once. Any exception during parsing or walking, including a null root from JSON
 * null, comes back as a failed GenericResult instead of propagating.
 */
namespace Valnonex.CUSTUtility.Core.ContentContracts
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Runtime.Serialization;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;

    [DataContract]
    public class ControlContent
    {
        [DataMember]
        public string Id;

        [DataMember]
        public string Name;

        [DataMember]
        public string ControlName;

        [DataMember]
        public ControlContent[] Items;

        [DataMember]
        public ControlContent.Property[] Properties;

        public static GenericResult<Guid[]> FindIDs(string pdrContentWidgetTemplateViewContent)
        {
            try
            {
                var control = JsonConvert.DeserializeObject(pdrContentWidgetTemplateViewContent, typeof(ControlContent)) as ControlContent;

                var ids = new HashSet<Guid>();
                FindIDs(ref ids, control);

                return new GenericResult<Guid[]>(ids.ToArray(), null);
            }
            catch (Exception ex)
            {
                return new GenericResult<Guid[]>(ex, "Content could not be deserialized.");
            }
        }

        /// <summary>
        /// Only properties named label, in any letter case, are read; nodes without Properties skip
        /// straight to their children.
        /// </summary>
        private static void FindIDs(ref HashSet<Guid> ids, ControlContent control)
        {
            // label
            if (control.Properties != null)
                foreach (var p in control.Properties.Where(a => string.Equals(a.Name, "label", StringComparison.OrdinalIgnoreCase)))
                {
                    var value = p.Value as Newtonsoft.Json.Linq.JObject;
                    // The property name match ignores case, but these JObject key lookups do not,
                    // so the keys must be exactly datatype and Id; a Value that is not a JSON
                    // object gives null here.
                    var source = value?["datatype"]?.Value<string>();
                    var idStr = value?["Id"]?.Value<string>();
                    if (source.In(StringComparison.OrdinalIgnoreCase, "global", "local") && Guid.TryParse(idStr, out var id))
                    {
                        ids.Add(id);
                    }
                }

            // children/sub-control
            if (control.Items != null)
                foreach (var c in control.Items)
                    FindIDs(ref ids, c);
        }

        [DataContract]
        public class Property
        {
            [DataMember]
            public string Name;

            [DataMember]
            public object Value;
        }
    }
}
