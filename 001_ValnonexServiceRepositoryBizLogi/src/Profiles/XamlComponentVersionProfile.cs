/*
 * Maps a version registration request to the data-layer version record and turns DataRow results
 * into version info objects through the generic row converter.
 */
using System.Data;
using Valnonex.Common.DomainModel.Adapter;
using Valnonex.ServiceRepository.BizLogic.Persistence;
using Valnonex.ServiceRepository.Contracts.DataContracts;
using AutoMapper;

namespace Valnonex.ServiceRepository.BizLogic.Profiles
{
    public class XamlComponentVersionProfile : Profile
    {
        public XamlComponentVersionProfile()
        {
            CreateMap<RegisterXamlComponentVersionInfo, XamlComponentVersionRecord>();

            CreateMap<DataRow, XamlComponentVersionInfo>()
                .ConvertUsing(new FromDataRowTypeConverter<XamlComponentVersionInfo>());
        }
    }
}
