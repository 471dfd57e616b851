// Stand-in for the application platform: describes an array of an element type.
using Newtonsoft.Json.Linq;

namespace Valnonex.Services.Description
{
    public class ArrayTypeDescriptor : TypeDescriptor
    {
        public ArrayTypeDescriptor(ITypeDescriptor elementType)
        {
            ElementType = elementType;
            Type = elementType?.Type + "[]";
        }

        public ITypeDescriptor ElementType { get; }

        public override JToken DescribeType(IDescribeOptions options)
        {
            return new JObject { ["ArrayOf"] = ElementType.DescribeType(options) };
        }
    }
}
