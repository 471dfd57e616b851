// Stand-in for the application platform: options of one API description run (collects the used types).
using Valnonex.Services.Description.Contracts;

namespace Valnonex.Services.Description
{
    public interface IDescribeOptions
    {
        ContractInfo ContractInfo { get; }
    }
}
