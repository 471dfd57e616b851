/*
 * Registers this module's services with the hosting container when the host starts the module.
 * Service interfaces are bound to their implementations first. The UEM settings provider is then
 * initialised from the resolved settings service. Outside tests, entity behaviours and a record
 * type are next registered with the host providers, and the module configuration file is loaded
 * last.
 */
using Valnonex.AssetManager.BizLogic.Entities;
using Valnonex.Hosting.Contracts;
using Valnonex.Persistence.Contracts;
using Valnonex.UEMConsole.BizLogic.Behaviours;
using Valnonex.UEMConsole.BizLogic.Services.Empirum;
using Valnonex.UEMConsole.BizLogic.Services.ServiceStore;
using Valnonex.UEMConsole.BizLogic.Services.Silverback;
using Valnonex.UEMConsole.Contracts.Entities;
using Valnonex.UEMConsole.Contracts.Services.Empirum;
using Valnonex.UEMConsole.Contracts.Services.ServiceStore;
using IServiceStoreSoftwareService = Valnonex.UEMConsole.Contracts.Services.Empirum.IServiceStoreSoftwareService;
namespace Valnonex.UEMConsole.BizLogic.Properties
{
    using Valnonex.UEMConsole.Contracts.Services.Silverback;

    public sealed class DependencyRegistrator : DependencyRegistratorBase, IDependencyRegistrator
    {
        /// <summary>
        /// for calling from test project
        /// </summary>
        public static bool IsTest { get; set; }

        /// <summary>
        /// CA It's called by hosting application to register services, put your logic with registration here. 
        /// </summary>
        /// <param name="container">Container</param>
        /// <param name="resolver">Resolver</param>
        public void Register(IDependencyContainer container, IDependencyResolver resolver)
        {
            container.RegisterType<IServiceStoreUEMSettingsService, ServiceStoreUEMSettingsService>(false);
            container.RegisterType<ISilverbackTagService, SilverbackTagService>(false);
            container.RegisterType<IEmpirumEndpointService, EmpirumEndpointService>(false);
            container.RegisterType<IEmpirumSoftwareService, EmpirumSoftwareService>(false);
            // The implementation is written with its namespace path so that the ServiceStore class
            // is chosen. The interface itself comes from the alias declared above, which resolves
            // to the Empirum contracts namespace.
            container.RegisterType<IServiceStoreSoftwareService, Services.ServiceStore.ServiceStoreSoftwareService>(false);
            container.RegisterType<IEmpirumDeviceService, EmpirumDeviceService>(false);
            container.RegisterType<IServiceStoreDeviceService, ServiceStoreDeviceService>(false);

            // This runs after the registrations because it resolves
            // IServiceStoreUEMSettingsService from the container. Moved above them, it would have
            // nothing to resolve.
            ServiceStoreUEMSettingsProvider.Init(resolver.Get<IServiceStoreUEMSettingsService>());

            // Tests set IsTest to skip this block, so they need not provide
            // IEntityBehaviorProvider or IGenericRecordRepositoryProvider.
            if (!IsTest)
            {
                var behaviorProvider = resolver.Get<IEntityBehaviorProvider>();
                behaviorProvider.Register<UEMGroupAssignmentType>(new UEMAssignmentGroupBehaviour(resolver), "UEMGroupAssignmentType");
                behaviorProvider.Register<ComputerRecord>(new UEMDevicesBehaviour(resolver), "SPSComputerType");

                var recordRepositoryProvider = resolver.Get<IGenericRecordRepositoryProvider>();
                recordRepositoryProvider.RegisterRecordType<UEMGroupAssignmentType>("UEMGroupAssignmentType");
            }

            LoadModuleConfig(container, "Properties.module.config");
        }
    }
}
