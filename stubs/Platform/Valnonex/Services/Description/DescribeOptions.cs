// Stand-in for the application platform: options of one API description run.
using Valnonex.Services.Description.Contracts;

namespace Valnonex.Services.Description
{
    public class DescribeOptions : IDescribeOptions
    {
        public ContractInfo ContractInfo { get; } = new ContractInfo();
    }
}
