/*
 * Deserializes model-extension JSON and gathers GUIDs embedded in parameter paths. The public
 * FindIDs parses the text and passes the object to the private overload. That overload merges
 * Properties and ExtraProperties and keeps parameters whose path begins with $GS$[ or $LS$[. It
 * cuts the GUID text out of each path and adds every parseable one to a shared HashSet, so
 * duplicates collapse. Exceptions from parsing or extraction are returned as a failed
 * GenericResult.
 */
namespace Valnonex.CUSTUtility.Core.ContentContracts
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Runtime.Serialization;
    using Newtonsoft.Json;
    using static Extensions;

    [DataContract]
    public class ModelExtension
    {
        [DataMember(Name = "entityName")]
        public string EntityName;

        [DataMember]
        public ModelExtension.Source[] Sources;

        [DataMember]
        public ModelExtension.Property[] Properties;

        [DataMember]
        public ModelExtension.Property[] ExtraProperties;

        public static GenericResult<Guid[]> FindIDs(string pdrContentWidgetTemplateClassBaseDataModelExtention)
        {
            try
            {
                var modelExtension = JsonConvert.DeserializeObject(pdrContentWidgetTemplateClassBaseDataModelExtention, typeof(ModelExtension)) as ModelExtension;

                var ids = new HashSet<Guid>();
                FindIDs(ref ids, modelExtension);

                return new GenericResult<Guid[]>(ids.ToArray(), null);
            }
            catch (Exception ex)
            {
                return new GenericResult<Guid[]>(ex, "Content could not be deserialized or parsed.");
            }
        }

        private static void FindIDs(ref HashSet<Guid> ids, ModelExtension modelExtension)
        {
            // Both arrays feed one list so a single loop covers them; a null array is skipped.
            var property = new List<ModelExtension.Property>();

            if (modelExtension.Properties != null)
                property.AddRange(modelExtension.Properties);
            if (modelExtension.ExtraProperties != null)
                property.AddRange(modelExtension.ExtraProperties);

            foreach (var p in property)
            {
                // The prefix is 5 characters and a hyphenated GUID is 36, so $GS$[ followed by a
                // GUID and ] yields exactly the GUID text. A matching path shorter than 41
                // characters makes Substring throw, which turns the whole call into a failed
                // result.
                var idStrs = p.Parameters?.Where(a => a.Path.StartsWithAny(StringComparison.Ordinal, "$GS$[", "$LS$[")).Select(b => b.Path.Substring(5, 36)).ToList();
                if (!idStrs.IsNullOrEmpty())
                {
                    foreach (var idStr in idStrs)
                        if (Guid.TryParse(idStr, out var id))
                            ids.Add(id);
                }
            }
        }

        [DataContract]
        public class Source
        {
            [DataMember]
            public string Name;
        }

        [DataContract]
        public class Parameter
        {
            [DataMember(Name = "path")]
            public string Path;
        }

        [DataContract]
        public class Property
        {
            [DataMember]
            public string Name;

            [DataMember]
            public ModelExtension.Parameter[] Parameters;
        }
    }
}
