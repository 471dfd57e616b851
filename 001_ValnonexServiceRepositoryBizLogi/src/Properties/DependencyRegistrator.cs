/*
 * Wires the service repository's interfaces to their implementations in the dependency container:
 * repositories, services, data-access providers, configuration, workflow parts and the
 * type-adapter factory. Most mappings are plain RegisterType calls, a few are singletons, and two
 * are fixed instances built here. Midway it resolves the adapter factory and makes it the current
 * TypeAdapterFactory, then finishes by loading the module config.
 */
using Valnonex.Contracts.Common.Data;
using Valnonex.Contracts.Platform.Data;
using Valnonex.Hosting.Contracts;
using Valnonex.ServiceRepository.BizLogic.Components;
using Valnonex.ServiceRepository.BizLogic.Components.Hosting;
using Valnonex.ServiceRepository.BizLogic.Components.IntermediateStorage;
using Valnonex.ServiceRepository.BizLogic.Components.Repositories;
using Valnonex.ServiceRepository.BizLogic.Persistence;
using Valnonex.ServiceRepository.BizLogic.Profiles;
using Valnonex.ServiceRepository.BizLogic.Services;
using Valnonex.ServiceRepository.Contracts;
using Valnonex.ServiceRepository.Contracts.Components;
using Valnonex.ServiceRepository.Contracts.Components.Monitoring;
using Valnonex.ServiceRepository.Contracts.ServiceContracts;
using Valnonex.ServiceRepository.Contracts.Settings;
using Valnonex.ServiceRepository.Contracts.Workflows;
using talnerex.SPS.DataLayer;

namespace Valnonex.ServiceRepository.BizLogic.Properties
{
    public sealed class DependencyRegistrator : DependencyRegistratorBase, IDependencyRegistrator
    {
        /// <summary>
        /// Call order matters at one point: the type-adapter factory is resolved during
        /// registration, so everything its constructor needs must already be registered by then.
        /// </summary>
        public void Register(IDependencyContainer container, IDependencyResolver resolver)
        {
            container.RegisterType<IRepositorySettings, RepositorySettingsWrapper>();

            container.RegisterType<IBinaryComponentRepository, BinaryComponentRepository>();
            container.RegisterType<IFlowComponentRepository, FlowComponentRepository>();
            container.RegisterType<IRepositoryResourceService, RepositoryResourceService>();
            container.RegisterType<IRepositoryManagementService, RepositoryManagementService>();
            container.RegisterType<IWorkflowManager, WorkflowManager>();

            container.RegisterType<IDbProvider, DbProvider>();
            container.RegisterType<IDataReaderProvider, DataReaderProvider>();
            container.RegisterType<IDirectDataProvider, DirectDataProvider>();
            container.RegisterType<ISchemaReaderProvider, SchemaReaderProvider>();

            container.RegisterType<IConfigurationService, ConfigurationService>();
            container.RegisterType<IGlobalConfiguration, GlobalConfiguration>();
            container.RegisterType<IXamlComponentRepository, XamlComponentRepository>();
            container.RegisterType<IXamlComponentValidator, XamlComponentValidator>();
            // A singleton registration: the container is asked to share one XamlComponentService
            // for this interface instead of building one per resolve.
            container.RegisterSingletonType<IXamlComponentService, XamlComponentService>();
            container.RegisterType<IBinaryComponentService, BinaryComponentService>();
            container.RegisterType<IWorkflowSnapshot, WorkflowSnapshotService>();
            container.RegisterType<IStorageManager, StorageManager>();
            container.RegisterType<IUserProvider, SpsUserProvider>();
            // RegisterInstance hands out the object built here, so ComponentPathProvider and
            // ObjectRecordFactory are created once, at registration time, and do not get
            // constructor dependencies from the container.
            container.RegisterInstance<IComponentPathProvider>(new ComponentPathProvider());
            container.RegisterInstance<IObjectRecordFactory>(new ObjectRecordFactory());
            container.RegisterSingletonType<IWorkflowInstanceFactory, Valnonex.Services.Workflow.WorkflowInstanceFactory>();
            container.RegisterType<IBinaryComponentService, BinaryComponentService>();
            container.RegisterType<IBinaryComponentRepository, BinaryComponentRepository>();
            container.RegisterType<IBinaryComponentValidator, BinaryComponentValidator>();
            container.RegisterType<IWorkflowBookmark, WorkflowBookmark>();
            container.RegisterType<IWorkflowBookmarkService, WorkflowBookmarkService>();
            container.RegisterType<IWorkflowInstanceService, WorkflowInstanceService>();
            container.RegisterType<IWorkflowStudioUrlProvider, WorkflowStudioUrlProvider>();

            container.RegisterType<Valnonex.Common.DomainModel.ITypeAdapterFactory, ServiceRepositoryAutoMapperFactory>();
            // Resolving here builds ServiceRepositoryAutoMapperFactory at once; its constructor
            // needs IUserProvider (registered above as SpsUserProvider) and registers the
            // AutoMapper profiles. This line has to stay after both the IUserProvider and the
            // ITypeAdapterFactory registrations.
            Valnonex.Common.DomainModel.TypeAdapterFactory.SetCurrent(resolver.Get<Valnonex.Common.DomainModel.ITypeAdapterFactory>());

            // The process tracking and activation services are registered as singletons.
            container.RegisterSingletonType<IProcessTrackingService, ProcessTrackingService>();
            container.RegisterSingletonType<IProcessActivationManager, WorkflowActivationManager>();
            container.RegisterSingletonType<IImportXamlComponentExtention, XamlComponentService>();
            container.RegisterType<IWorkflowInstanceFactory, Valnonex.Services.Workflow.WorkflowInstanceFactory>();
            container.RegisterType<IWorkflowInstanceEventHandler, BizLogic.Engines.WorkflowFactory.EngineWorkflowEventHandler>();
            // Runs last, after every registration made in code, with the module config name passed
            // as given.
            LoadModuleConfig(container, "Properties.module.config");
        }
    }
}
