/*
 * Maps repository components and categories both ways between DataRow and objects through the
 * generic row converters. It also maps categories to and from their export form, so a category can
 * be exported and read back in.
 */
using System.Data;
using Valnonex.Common.DomainModel.Adapter;
using Valnonex.ServiceRepository.BizLogic.Components;
using Valnonex.ServiceRepository.Contracts.DataContracts;
using AutoMapper;

namespace Valnonex.ServiceRepository.BizLogic.Profiles
{
    public class ComponentProfile : Profile
    {
        public ComponentProfile()
        {
            CreateMap<DataRow, RepositoryComponent>()
                .ConvertUsing(new FromDataRowTypeConverter<RepositoryComponent>());

            CreateMap<DataRow, RepositoryCategory>()
                .ConvertUsing(new FromDataRowTypeConverter<RepositoryCategory>());

            // The reverse direction uses ToDataRowTypeConverter, pairing with the FromDataRow maps
            // above.
            CreateMap<RepositoryComponent, DataRow>().ConvertUsing(new ToDataRowTypeConverter<RepositoryComponent>());
            CreateMap<RepositoryCategory, DataRow>().ConvertUsing(new ToDataRowTypeConverter<RepositoryCategory>());

            CreateMap<RepositoryCategory, ExportRepositoryCategoryInfo>();
            CreateMap<ExportRepositoryCategoryInfo, RepositoryCategory>();
        }
    }
}
