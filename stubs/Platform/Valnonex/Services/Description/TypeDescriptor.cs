// Stand-in for the application platform: describes a contract type by its properties.
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace Valnonex.Services.Description
{
    /// <summary>
    /// A type with properties is added once to the options' used types (name: its members'
    /// descriptions) and described by its name; a type without properties by its name only.
    /// </summary>
    public class TypeDescriptor : ITypeDescriptor
    {
        public string Type { get; set; }
        public string Title { get; set; }
        public string Documentation { get; set; }

        public virtual IEnumerable<IMemberDescriptor> GetProperties(IDescribeOptions options) => Enumerable.Empty<IMemberDescriptor>();

        /// <summary>Adds a kind's own facts (title, ...) to the type's description in the used types.</summary>
        protected virtual void AddExtraInfoToDescription(JObject type)
        {
        }

        public virtual JToken DescribeType(IDescribeOptions options)
        {
            var properties = GetProperties(options).ToList();
            if (properties.Count > 0 && Type != null && !options.ContractInfo.UsedTypes.ContainsKey(Type))
            {
                var description = new JObject();
                options.ContractInfo.UsedTypes[Type] = description;
                foreach (IMemberDescriptor property in properties)
                    description[property.Name] = property.DescribeMember(options);
                AddExtraInfoToDescription(description);
            }
            return new JValue(Type);
        }
    }
}
