// Stand-in for the legacy service manager engine of the platform: the problem service behind ISvmProblemService (no module calls a member of it).
using Valnonex.Contracts.ServiceManagement.ServiceContracts;

namespace talnerex.ServiceManager.BizLogic.Services
{
    public class ProblemService : ISvmProblemService
    {
    }
}
