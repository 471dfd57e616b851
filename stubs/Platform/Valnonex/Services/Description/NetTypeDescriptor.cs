// Stand-in for the application platform: describes a .NET type (simple types by name, classes by their public properties).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Valnonex.Services.Description
{
    public class NetTypeDescriptor : TypeDescriptor
    {
        private readonly Type _type;

        public NetTypeDescriptor(Type type)
        {
            _type = type ?? throw new ArgumentNullException(nameof(type));
            Type = (Nullable.GetUnderlyingType(type) ?? type).Name;
        }

        public override IEnumerable<IMemberDescriptor> GetProperties(IDescribeOptions options)
        {
            if (_type.IsPrimitive || _type.IsEnum || _type == typeof(string) || _type == typeof(Guid) || _type == typeof(DateTime)
                || _type == typeof(decimal) || Nullable.GetUnderlyingType(_type) != null)
                return Enumerable.Empty<IMemberDescriptor>();
            return _type.GetProperties(BindingFlags.Public | BindingFlags.Instance)
                .Select(p => new MemberDescriptor { Name = p.Name, Title = p.Name, TypeDescriptor = MemberDescriptor.Create(p.PropertyType) })
                .ToList();
        }
    }
}
