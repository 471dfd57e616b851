// Stand-in for the application platform.
using System;
using System.Collections;
using Newtonsoft.Json.Linq;
using Valnonex.Services.Description.Contracts;

namespace Valnonex.Services.Description
{
    /// <summary>Describes one member (type, property, operation) of a described service.</summary>
    public class MemberDescriptor : IMemberDescriptor
    {
        public string Name { get; set; }
    
        public string Documentation { get; set; }

        public string Title { get; set; }

        public string ReferenceTo { get; set; }

        public ITypeDescriptor TypeDescriptor { get; set; }

        /// <summary>The resource key of the member's localized title.</summary>
        public string ResourceKey { get; set; }

        public bool Required { get; set; }

        /// <summary>The longest value allowed (null: no limit).</summary>
        public int? MaxLength { get; set; }

        /// <summary>The member's title, documentation and type (described through the options).</summary>
        public virtual JToken DescribeMember(IDescribeOptions options)
        {
            return JObject.FromObject(new MemberInfo
            {
                Title = Title,
                Documentation = Documentation,
                Type = TypeDescriptor?.DescribeType(options)
            });
        }

        /// <summary>The descriptor of a .NET type (arrays and lists by their element type); null for null.</summary>
        public static ITypeDescriptor Create(Type type)
        {
            if (type == null) return null;
            if (type.IsArray) return new ArrayTypeDescriptor(Create(type.GetElementType()));
            if (type != typeof(string) && type.IsGenericType && typeof(IEnumerable).IsAssignableFrom(type))
                return new ArrayTypeDescriptor(Create(type.GetGenericArguments()[0]));
            return new NetTypeDescriptor(type);
        }
    }
}
