/*
 * Declares the AutoMapper maps for XAML components between registration, update, info and export
 * contracts, the biz-logic XamlComponent, the data-layer records and DataRow results. It also
 * covers string resources and workflow visual steps, each with its localizations. Loading a
 * component reads Diagram and Xaml from the record's current version, while export reads them from
 * the released version.
 */
using System.Data;
using Valnonex.Common.DomainModel.Adapter;
using Valnonex.ServiceRepository.BizLogic.Components;
using Valnonex.ServiceRepository.BizLogic.Persistence;
using Valnonex.ServiceRepository.Contracts.DataContracts;
using AutoMapper;

namespace Valnonex.ServiceRepository.BizLogic.Profiles
{
    public class XamlComponentProfile : Profile
    {
        public XamlComponentProfile()
        {
            //BizLogic registration info to DAL record
            CreateMap<RegisterXamlComponentInfo, XamlComponentRecord>();

            // XamlComponent and RegisterXamlComponentInfo map both ways (here and below), so a
            // component can be turned into a registration request and back.
            CreateMap<XamlComponent, RegisterXamlComponentInfo>();

            CreateMap<RegisterXamlComponentInfo, XamlComponent>();

            CreateMap<XamlComponent, RegisterXamlComponentVersionInfo>();
            CreateMap<XamlComponent, XamlComponentInfo>();


            // DAL record to biz logic object
            CreateMap<XamlComponentRecord, XamlComponent>()
                .ForMember(c => c.Diagram, m => m.MapFrom(r => r.CurrentVersion.Diagram))
                .ForMember(c => c.Xaml, m => m.MapFrom(r => r.CurrentVersion.Xaml));

            // Id is ignored, so mapping a component onto an existing record keeps the record's own
            // Id rather than taking the component's.
            CreateMap<XamlComponent, XamlComponentRecord>()
                .ForMember(c => c.Id, o => o.Ignore());

            // Load all components for listings in the admin UI
            CreateMap<DataRow, XamlComponentInfo>().ConvertUsing(new FromDataRowTypeConverter<XamlComponentInfo>());
            CreateMap<DataRow, WorkflowIntegrationContext>().ConvertUsing(new FromDataRowTypeConverter<WorkflowIntegrationContext>());


            //biz logic update object to biz logic object
            CreateMap<UpdateXamlComponentInfo, XamlComponent>();

            // biz logic object to update DTO
            CreateMap<XamlComponent, UpdateXamlComponentInfo>();

            CreateMap<XamlComponent, XamlComponentPendingChangeInfo>();

            // Unlike the load map above, which uses CurrentVersion, export flattens Diagram and
            // Xaml from ReleasedVersion, so an export carries the released content.
            CreateMap<XamlComponentRecord, ExportXamlComponentInfo>()
                .ForMember(c => c.Diagram, m => m.MapFrom(r => r.ReleasedVersion.Diagram))
                .ForMember(c => c.Xaml, m => m.MapFrom(r => r.ReleasedVersion.Xaml));


                //component info to update DTO
            CreateMap<ExportXamlComponentInfo, UpdateXamlComponentInfo>();
            // An export object can be turned into either an update request or a registration
            // request.
            CreateMap<ExportXamlComponentInfo, RegisterXamlComponentInfo>();

            CreateMap<StringResource, XamlComponentVersionResourceRecord>();
            CreateMap<DataRow, StringResource>().ConvertUsing(new FromDataRowTypeConverter<StringResource>());

            CreateMap<StringResource, DataRow>().ConvertUsing(new ToDataRowTypeConverter<StringResource>());
            CreateMap<StringResourceLocalization, DataRow>().ConvertUsing(new ToDataRowTypeConverter<StringResourceLocalization>());
            CreateMap<DataRow, StringResourceLocalization>().ConvertUsing(new FromDataRowTypeConverter<StringResourceLocalization>());


            CreateMap<WorkflowVisualStepInfo, XamlComponentVersionStepRecord>();
            // Key and Id are ignored, so the step record's identity is left out of the mapping
            // while its other members come from the step info.
            CreateMap<WorkflowVisualStepInfo, VisualStepRecord>()
                .ForMember(s => s.Key, o => o.Ignore())
                .ForMember(s => s.Id, o => o.Ignore());

            CreateMap<VisualStepRecord, WorkflowVisualStepInfo>();
            CreateMap<DataRow, WorkflowVisualStepInfo>().ConvertUsing(new FromDataRowTypeConverter<WorkflowVisualStepInfo>());

            CreateMap<DataRow, WorkflowVisualStepLocalization>()
                .ConvertUsing(new FromDataRowTypeConverter<WorkflowVisualStepLocalization>());
            CreateMap<WorkflowVisualStepLocalization, DataRow>().ConvertUsing(new ToDataRowTypeConverter<WorkflowVisualStepLocalization>());
        }
    }
}
