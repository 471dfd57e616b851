// Stand-in for the application platform: the service manager's mapping of close requests to the engine's close infos.
using AutoMapper;
using talnerex.SPS.Contracts.ServiceManager.DataContracts;
using Valnonex.Contracts.ServiceManagement.DataContracts;

namespace talnerex.ServiceManager.Common.Profiles
{
    public class CloseTicketProfile : Profile
    {
        public CloseTicketProfile()
        {
            CreateMap<CloseProblemInfo, ProblemCloseInfo>();
        }
    }
}
