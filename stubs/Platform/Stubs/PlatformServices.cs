// Stand-in for the application platform: the services the platform itself registers before the modules.
using Stubs.Data;
using Valnonex.Hosting;
using Valnonex.Persistence.Contracts;

namespace Stubs
{
    public static class PlatformServices
    {
        /// <summary>Registers the platform's own services (data layer, settings, resources, ...).</summary>
        public static void Register(DependencyContainer container)
        {
            // data layer (Stubs/Data): SQLite-backed provider, entity behaviours, record repositories
            container.RegisterSingletonType<IDbProvider, SqliteDbProvider>();
            container.RegisterSingletonType<IEntityBehaviorProvider, EntityBehaviorProvider>();
            container.RegisterSingletonType<IGenericRecordRepositoryProvider, GenericRecordRepositoryProvider>();
            container.RegisterSingletonType<IEnumerationProvider, EnumerationProvider>();
            container.RegisterType<IInvariantCultureContext, InvariantCultureContext>();
            container.RegisterType<IDbRecordFactory, Valnonex.DataLayer.Persistence.DbRecordFactory>();
            container.RegisterInstance<talnerex.SPS.Contracts.ComplianceRules.IComplianceRuleEventService>(talnerex.SPS.Engines.EngineProxy.ComplianceRules, false);
            container.RegisterType<Valnonex.HostScheduler.Contracts.Activation.IEngineActivationCreator, Valnonex.HostScheduler.Contracts.Activation.EngineActivationCreator>();
            // portal order service and legacy service manager task service (the 010 registrator may replace the latter)
            container.RegisterSingletonType<talnerex.SPS.Contracts.Portal.ServiceContracts.ISelfServiceOrder, talnerex.SPS.Portal.SelfServiceOrderService>();
            container.RegisterType<talnerex.SPS.Contracts.ServiceManager.ServiceContracts.ITaskService, talnerex.ServiceManager.BizLogic.Services.TaskService>();
            container.RegisterType<talnerex.SPS.Contracts.ServiceManager.ServiceContracts.IChangeService, talnerex.ServiceManager.BizLogic.Services.ChangeService>();
            container.RegisterType<talnerex.SPS.Contracts.Connectors.Empirum.IEmpirumService, talnerex.SPS.Contracts.Connectors.Empirum.EmpirumConnectorService>();
            container.RegisterType<Valnonex.Contracts.MasterData.ServiceContracts.IAccountService, Valnonex.MasterData.BizLogic.Services.AccountService>();
            // workflow engine parts the service repository (001) uses: bookmark store, logger
            container.RegisterSingletonType<Valnonex.Workflows.Contracts.Bookmark.IBookmarkRepository, Valnonex.Services.Workflow.BookmarkRepository>();
            container.RegisterSingletonType<Valnonex.Common.ILog, Valnonex.Common.TraceLogger>(false);
            container.RegisterSingletonType<Valnonex.Queue.Contracts.IQueueTaskFactory, Valnonex.Queue.Contracts.QueueTaskFactory>();
            container.RegisterSingletonType<Valnonex.Common.Collections.ICacheProvider, Valnonex.Common.Collections.CacheProvider>(false);
            container.RegisterSingletonType<Valnonex.ServiceConnection.Contracts.IServiceConnectionOperationProvider, Valnonex.ServiceConnection.BizLogic.Operations.ServiceConnectionOperationProvider>();
            container.RegisterSingletonType<Valnonex.Services.Workflow.Executor.IWorkflowFactoryActivator, Valnonex.Services.Workflow.Executor.WorkflowFactoryActivator>();
            container.RegisterSingletonType<Valnonex.Blob.Contracts.IBlobService, Valnonex.Blob.Contracts.FolderBlobService>();
            container.RegisterSingletonType<Valnonex.Contracts.Common.IBackgroundProcessManager, Valnonex.Contracts.Common.BackgroundProcessManager>(false);
            container.RegisterSingletonType<Valnonex.DataProcessing.Contracts.IMessageTaskFactory, Valnonex.DataProcessing.Core.MessageTaskFactory>(false);
            // platform services the configurable UI (007) uses: licences (always refused), configuration, schema, request, security scope, JSON adapters, themes
            container.RegisterSingletonType<Valnonex.Contracts.Platform.Licensing.ILicenseProvider, Valnonex.Contracts.Platform.Licensing.RefusingLicenseProvider>(false);
            container.RegisterSingletonType<Valnonex.Common.IConfigurationProvider, Valnonex.Common.SettingsConfigurationProvider>(false);
            container.RegisterSingletonType<Valnonex.Engines.Contracts.Services.IEngineService, Valnonex.Engines.Contracts.Services.EngineService>(false);
            container.RegisterSingletonType<ISchemaService, SchemaService>(false);
            container.RegisterSingletonType<ISchemaServiceReader, SchemaServiceReader>(false);
            container.RegisterSingletonType<Valnonex.WebApi.Contracts.IRequestPropertiesProvider, Valnonex.WebApi.Contracts.RequestPropertiesProvider>(false);
            container.RegisterType<IBizLogicSecurityContext, Valnonex.BizLogicSecurityContext>(false);
            container.RegisterSingletonType<Valnonex.Common.Json.IJsonAdapterProvider, Valnonex.Common.Json.JsonAdapterProvider>(false);
            container.RegisterSingletonType<Valnonex.Auth.Contracts.Config.IUuxConfigManager, Valnonex.Auth.Contracts.Config.UuxConfigManager>(false);
            container.RegisterSingletonType<Valnonex.Common.IFileStorageService, Valnonex.Common.FileStorageService>(false);
            container.RegisterSingletonType<Valnonex.StorageService.Contracts.IStorageService, Valnonex.StorageService.BizLogic.StorageService>(false);
            container.RegisterSingletonType<Valnonex.Pandora.BizLogicServices.ISchemaConfigurationProvider, Valnonex.Pandora.BizLogicServices.SchemaConfigurationProvider>(false);
            // cloud configuration and search, API tokens, sub-filters, merge, e-mail, protection, service connections (007 and others)
            container.RegisterSingletonType<Valnonex.Integration.Aurora.General.IAuroraConfigService, Valnonex.Integration.Aurora.General.AuroraConfigService>(false);
            container.RegisterSingletonType<Valnonex.Integration.Search.Contracts.IExternalSearchService, Valnonex.Integration.Search.Contracts.ExternalSearchService>(false);
            container.RegisterSingletonType<Valnonex.Auth.Contracts.ApiToken.IApiTokenService, Valnonex.Auth.Contracts.ApiToken.ApiTokenService>(false);
            container.RegisterSingletonType<Valnonex.Auth.Contracts.ApiToken.ITokenAuthenticationValidator, Valnonex.Auth.Contracts.ApiToken.ApiTokenService>(false);
            container.RegisterSingletonType<IDataLayerSubFilterCache, DataLayerSubFilterCache>(false);
            container.RegisterSingletonType<IMergeService, MergeService>(false);
            container.RegisterSingletonType<IProtectedObjectsChecker, ProtectedObjectsChecker>(false);
            container.RegisterSingletonType<Valnonex.Common.ILogFactory, Valnonex.Common.LogFactoryService>(false);
            container.RegisterSingletonType<Valnonex.Email.Contracts.ServiceContracts.IEmailService, Valnonex.Email.Contracts.ServiceContracts.EmailService>(false);
            container.RegisterSingletonType<Valnonex.DataLayer.Persistence.Services.IServiceConnectionFactory, Valnonex.DataLayer.Persistence.Services.ServiceConnectionFactory>(false);
            container.RegisterSingletonType<Valnonex.Http.Client.Contracts.IExternalAuthService, Valnonex.Http.Client.Contracts.ExternalAuthService>(false);
            // scripted web operations (007): the script parameter parser and the host's route table
            container.RegisterSingletonType<Valnonex.Powershell.Contracts.Operations.IPowershellParamParserFactory, Valnonex.Powershell.Contracts.Operations.PowershellParamParserFactory>(false);
            container.RegisterSingletonType<Valnonex.Services.Description.Contracts.IVirtualRouteProviderConfigurator, Valnonex.Services.Description.Contracts.VirtualRouteProviderConfigurator>(false);
        }

        /// <summary>Creates the in-process database and runs the seed SQL file (a path; none: empty database).</summary>
        public static void Seed(string seedSqlPath)
        {
            SqlDb.Seed(seedSqlPath);
        }
    }
}
