// Stand-in for the application platform: describes a member (property, parameter) of an API contract.
using Newtonsoft.Json.Linq;

namespace Valnonex.Services.Description
{
    public interface IMemberDescriptor
    {
        string Name { get; }

        JToken DescribeMember(IDescribeOptions options);
    }
}
