// Stand-in for the application platform: describes a type of an API contract.
using System.Collections.Generic;
using Newtonsoft.Json.Linq;

namespace Valnonex.Services.Description
{
    public interface ITypeDescriptor
    {
        string Type { get; }

        IEnumerable<IMemberDescriptor> GetProperties(IDescribeOptions options);

        JToken DescribeType(IDescribeOptions options);
    }
}
