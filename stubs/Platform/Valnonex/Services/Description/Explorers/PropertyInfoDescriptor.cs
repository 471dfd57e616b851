// Stand-in for the application platform: describes one public property of a contract type.
using System.Reflection;
using Newtonsoft.Json.Linq;

namespace Valnonex.Services.Description.Explorers
{
    public class PropertyInfoDescriptor : MemberDescriptor
    {
        public PropertyInfoDescriptor(PropertyInfo property)
        {
            Property = property;
            Name = property.Name;
            Title = property.Name;
            TypeDescriptor = Create(property.PropertyType);
        }

        public PropertyInfo Property { get; }

        /// <summary>Paths of the entity attributes the property stands for.</summary>
        public string[] Paths { get; set; }

        public override JToken DescribeMember(IDescribeOptions options)
        {
            var token = (JObject)base.DescribeMember(options);
            if (Paths != null) token["Paths"] = new JArray(Paths);
            if (ReferenceTo != null) token["ReferenceTo"] = ReferenceTo;
            if (MaxLength.HasValue) token["MaxLength"] = MaxLength.Value;
            if (ResourceKey != null) token["ResourceKey"] = ResourceKey;
            return token;
        }
    }
}
