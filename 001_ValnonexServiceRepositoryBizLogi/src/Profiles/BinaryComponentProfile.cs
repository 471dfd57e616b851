/*
 * Declares the AutoMapper maps for binary components: registration info into the data-layer
 * record, listing info back into registration info, DataRow results into listing objects, and
 * records and assemblies into export shapes.
 */
using System.Data;
using Valnonex.Common.DomainModel.Adapter;
using Valnonex.ServiceRepository.BizLogic.Persistence;
using Valnonex.ServiceRepository.Contracts.DataContracts;
using AutoMapper;

namespace Valnonex.ServiceRepository.BizLogic.Profiles
{
    public class BinaryComponentProfile : Profile
    {
        public BinaryComponentProfile()
        {
            //BizLogic registration info to DAL record

            CreateMap<RegisterBinaryComponentInfo, BinaryComponentRecord>();

            //Load all components for listings in the admin UI
            CreateMap<BinaryComponentInfo, RegisterBinaryComponentInfo>()
                .ForMember(r => r.ImplementationAssemblyId, m => m.MapFrom(c => c.Assembly.Id));

            // ConvertUsing hands the whole row to the converter, so no member-by-member map
            // applies to this pair.
            CreateMap<DataRow, BinaryComponentInfo>()
                .ConvertUsing(new FromDataRowTypeConverter<BinaryComponentInfo>());

            //Export Section
            CreateMap<RepositoryAssemblyInfo, ExportAssemblyInfo>();
            CreateMap<BinaryComponentRecord, ExportBinaryComponentInfo>();
        }
    }
}
