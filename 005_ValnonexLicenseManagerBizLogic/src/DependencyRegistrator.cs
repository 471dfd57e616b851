/*
 * Wires the license manager's business-logic services into the dependency container and then hooks
 * its entity handling into shared providers. Register first maps each interface to an
 * implementation, using RegisterSingletonType for components the file's comments treat as single
 * long-lived instances and RegisterType for the rest. It then resolves the entity behavior
 * provider and the generic record repository provider and registers behaviors and record classes
 * under entity type name strings, so the same key ties both together. Next it hands
 * resolver-backed factory getters to two static providers, and finally it loads the module
 * configuration through the base class.
 */
namespace Valnonex.LicenseManager.BizLogic
{
    using System.Diagnostics.CodeAnalysis;
    using Valnonex.Contracts.Common.BackgroundProcessing;
    using Valnonex.Contracts.Common.Security;
    using Valnonex.Contracts.LicenseManagement.ServiceContracts;
    using Valnonex.DataProcessing.Contracts;
    using Valnonex.Hosting.Contracts;
    using Valnonex.LicenseManager.BizLogic.Entites;
    using Valnonex.LicenseManager.BizLogic.EntityBehaviors;
    using Valnonex.LicenseManager.BizLogic.Services;
    using Valnonex.Pandora.BizLogic;
    using Valnonex.Pandora.BizLogic.Audience;
    using Valnonex.Pandora.BizLogic.ContentWidget;
    using Valnonex.Pandora.BizLogic.DataQuery;
    using Valnonex.Pandora.BizLogic.Help;
    using Valnonex.Pandora.BizLogic.Licensing;
    using Valnonex.Pandora.BizLogicServices;
    using Valnonex.Pandora.Contracts;
    using Valnonex.Pandora.Contracts.Audience;
    using Valnonex.Pandora.Contracts.DataQuery;
    using Valnonex.Pandora.Contracts.DataQuery.Filter;
    using Valnonex.Pandora.Contracts.Internationalization;
    using Valnonex.Pandora.Persistence;
    using Valnonex.Pandora.Persistence.Contracts;
    using Valnonex.Pandora.Persistence.Contracts.ChangeSession;
    using Valnonex.Persistence.Contracts;
    using talnerex.LicenseManager.BizLogic;
    using talnerex.LicenseManager.BizLogic.Common.ServiceContracts;
    using talnerex.LicenseManager.BizLogic.Services;
    using talnerex.LicenseManager.LIS.BizLogic.Components.Processes;

    /// <summary>
    /// Class to enable all classes in this assembly to be resolved via dependency injection.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public class DependencyRegistrator : DependencyRegistratorBase, IDependencyRegistrator
    {
        /// <inheritdoc/>
        [SuppressMessage("StyleCop.CSharp.NamingRules", "SA1118:ParameterMustNotSpanMultipleLines", Justification = "Long generic list")]
        public void Register(IDependencyContainer container, IDependencyResolver resolver)
        {
            // this one needs the live cycle of the code generator process, we use data from the service host
            container.RegisterSingletonType<ILcmMultiTenancy, LcmMultiTenancyService>();
            // Registered as a singleton next to the multi-tenancy service, so the container hands
            // every consumer the same inventory demands worker instance.
            container.RegisterSingletonType<IInventoryDemandsWorker, InventoryDemandsService>();

            // stateless
            container.RegisterType<ILcmMultiTenancyDataService, LcmMultiTenancyDataService>();
            container.RegisterType<ILCMLicenseInfoDataService, LCMLicenseInfoDataService>();
            // The software service is a singleton, while its data service on the next line uses
            // the non-singleton RegisterType form. The fingerprint pair below follows the same
            // split.
            container.RegisterSingletonType<ISoftware, SoftwareService>();
            container.RegisterType<ISoftwareDataService, SoftwareDataService>();
            container.RegisterType<ILicenseDemandRule, LicenseDemandRuleService>();
            container.RegisterType<ILCMOracleInstanceInfoDataService, LCMOracleInstanceInfoDataService>();
            // Same split as the software pair: one fingerprint service instance, with its data
            // service registered through RegisterType.
            container.RegisterSingletonType<IFingerprint, FingerprintService>();
            container.RegisterType<IFingerprintDataService, FingerprintDataService>();
            container.RegisterType<IMeteringInventoryService, MeteringInventoryService>();
            container.RegisterType<ILicenseRequirementDataService, LicenseRequirementDataService>();

            // ILisUpdateNotificationService, ILisUpdateService has a dependency on IIntegrationService, should be stateless!
            container.RegisterType<ILisUpdateNotificationService, LisUpdateNotificationService>();
            container.RegisterType<ILisUpdateService, LisUpdateService>();
            // This factory is a singleton because it is also handed to
            // DemandsDirectFactoryProvider at the end of Register, and consumers there and here
            // should see the same instance.
            container.RegisterSingletonType<IDemandsDirectFactory, DemandsDirectFactory>();
            container.RegisterType<IBackgroundProcessNotificationService, BackgroundProcessNotificationService>();
            container.RegisterType<ISoftwareLibraryService, SoftwareLibraryService>();
            container.RegisterType<ISaaSManagementService, SaaSManagementService>();
            // The SQL query service, direct query service and query factory are kept as single
            // instances. The factory is later exposed through DataQueryFactoryProvider as well.
            container.RegisterSingletonType<ISqlDataQueryService, SqlDataQueryService>();
            container.RegisterSingletonType<IDataQueryDirectService, DataQueryDirectService>();
            container.RegisterSingletonType<IDataQueryFactory, DataQueryFactory>();
            // Uses RegisterType like the runtime repository below, which the file's comment marks
            // as reading database content dynamically.
            container.RegisterType<IDataQueryRepository, DataQueryRepository>();

            // this one needs to query the database content dynamically - do not cache it!
            container.RegisterType<IDataQueryRuntimeRepository, DataQueryRuntimeRepository>();
            container.RegisterType<INavigationRepository, NavigationRepository>();
            #region

            // Everything up to the end of the region is shared content-widget, user-profile,
            // culture, certificate, schema and server registrations, grouped apart from the
            // license-specific services.
            container.RegisterType<IContentWidgetListService, ContentWidgetListService>();
            container.RegisterType<IPandoraUserProfile, PandoraUserProfile>();

            // IUserProfileRepository, PandoraUserProfile has no dependecy to IPandoraHost
            container.RegisterType<IUserProfileRepository, UserProfileRepository>();
            // The interface and class names are used exactly as declared, so they must be
            // referenced with this spelling when resolving.
            container.RegisterSingletonType<ICultureConfuguration, CultureConfuguration>();

            // this one needs to check the live configuration data of the host - do not cache it!
            container.RegisterType<ICertificateValidator, CertificateValidator>();
            container.RegisterType<ISchemaConfigurationProvider, SchemaConfigurationProvider>();
            container.RegisterType<IServiceManager, ServiceManager>();

            // These five repositories are singletons, so each one keeps a single instance for the
            // container's lifetime, unlike the certificate validator above.
            container.RegisterSingletonType<IServerRepository, ServerRepository>();
            container.RegisterSingletonType<IServiceRepository, ServiceRepository>();
            container.RegisterSingletonType<IServiceOperationRepository, ServiceOperationRepository>();
            container.RegisterSingletonType<IDataLocalizationRepository, DataLocalizationRepository>();
            container.RegisterSingletonType<ISchemaLocalizationRepository, SchemaLocalizationRepository>();
            #endregion

            // persistence
            container.RegisterType<IEntityDataService, EntityDataService>();

            // this one needs to query the database content dynamically - do not cache it!
            container.RegisterType<IEntityDataRepository, EntityDataRepository>();

            // Repositories
            container.RegisterType<IContentWidgetListRepository, ContentWidgetListRepository>();
            // Every repository in this block uses RegisterType, the same form the file applies to
            // components that must not cache database state.
            container.RegisterType<IContentWidgetObjectDetailsRepository, ContentWidgetObjectDetailsRepository>();
            container.RegisterType<IApplicationRepository, ApplicationRepository>();
            container.RegisterType<IExportRepository, ExportRepository>();
            container.RegisterType<ISolutionBuilderChangeSessionRepository, SolutionBuilderChangeSessionRepository>();
            container.RegisterType<IAudienceRepository, AudienceRepository>();
            container.RegisterType<IAudienceDimensionsRepository, AudienceDimensionsRepository>();
            container.RegisterType<IThemeRepository, ThemeRepository>();
            container.RegisterType<IStructureRepository, StructureRepository>();
            container.RegisterType<IAsyncOperationRepository, AsyncOperationRepository>();
            container.RegisterType<ILocalizationStringRepository, LocalizationStringRepository>();
            container.RegisterType<IApplicationRelationsRepository, ApplicationRelationsRepository>();

            // BizLogic
            container.RegisterSingletonType<IDataQueryFilterService, DataQueryFilterService>();

            // Repositories
            container.RegisterType<IDataQueryFilterRepository, DataQueryFilterRepository>();
            // The filter repository uses RegisterType, while the filter service above is a
            // singleton.
            container.RegisterType<IWidgetInstanceRepository, WidgetInstanceRepository>();
            // The audience dimensions and audience manager are registered as single shared
            // instances.
            container.RegisterSingletonType<IAudienceDimensions, AudienceDimensions>();
            container.RegisterSingletonType<IAudienceManager, AudienceManager>();

            // Services
            container.RegisterSingletonType<ILicenseCheck, LicenseCheck>();
            // The work queue service and the following workers are singletons. Per the comment
            // below, the LCM implementation supports only one background worker of each kind.
            container.RegisterSingletonType<IObjectStateWorkQueueService, ObjectStateWorkQueueService>();

            container.RegisterSingletonType<IRecoveryWorker, RecoveryProcessService>();

            container.RegisterSingletonType<IImportedLicensesWorker, ImportedLicensesService>();

            // with the current LCM implementation, we can only have one background worker of each kind
            container.RegisterSingletonType<ILicenseAssignmentWorker, LicenseAssignmentService>();
            container.RegisterSingletonType<IImportedFingerprintsWorker, ImportedFingerprintsService>();
            container.RegisterSingletonType<IADDemandsWorker, ADDemandsService>();
            container.RegisterSingletonType<IServiceBookingDemandsWorker, ServiceBookingDemandsService>();
            container.RegisterSingletonType<IImportedDemandsWorker, ImportedDemandsService>();
            container.RegisterSingletonType<IRuleDemandsWorker, RuleDemandsService>();
            // The top-level license manager service is a singleton alongside the workers it is
            // grouped with.
            container.RegisterSingletonType<ILicenseManagerService, LicenseManagerService>();
            container.RegisterSingletonType<ILisUpdateWorker, LisUpdateWorkerService>();
            container.RegisterSingletonType<IReconciliationWorkflowService, ReconciliationWorkflowService>();

            // if there are multiple services we want to use these getter
            container.RegisterSingletonType<ILicense, LicenseService>();
            // Together with ILicense, this singleton is meant as the getter to use when several
            // services exist.
            container.RegisterSingletonType<ILicenseDemand, LicenseDemandService>();

            // FNP
            container.RegisterSingletonType<IFingerprintAssignmentWorker, FingerprintAssignmentService>();

            // Oracle
            container.RegisterSingletonType<IOracleInventoryWorker, OracleInventoryService>();

            // Manager Services
            container.RegisterSingletonType<ILisUpdateManager, talnerex.LicenseManager.BizLogic.Services.LisUpdateManagerService>();

            // The last two singleton registrations happen before the providers are resolved, so
            // every mapping in Register is in place by the time behaviors are created.
            container.RegisterSingletonType<IStatisticsRecalculationWorker, StatisticsRecalculationService>();
            container.RegisterSingletonType<ILisPackageImportService, LisPackageImportService>();
            // Resolving here comes after all container registrations. Each behavior is given the
            // resolver itself, so it can look up services once it runs.
            IEntityBehaviorProvider entityBehaviorProvider = resolver.Get<IEntityBehaviorProvider>();
            // Each behavior is keyed by an entity type name. For example, "LCMLicenseModelType"
            // pairs LicenseModelEntityBehavior here with LicenseModelRecord below.
            entityBehaviorProvider.Register(new LicenseModelEntityBehavior(resolver), "LCMLicenseModelType");
            entityBehaviorProvider.Register(new SoftwareEntityBehavior(resolver), "SPSSoftwareType");
            entityBehaviorProvider.Register(new LicenseInventoryEntityBehavior(resolver), "SPSAssetTypeLicense");
            entityBehaviorProvider.Register(new LicenseDemandRuleBehavior(resolver), "LCMLicenseDemandRuleType");
            // The global configuration key gets a behavior here, but the record registrations
            // below do not include it.
            entityBehaviorProvider.Register(new LicenseGlobalConfigurationEntityBehavior(resolver), "SPSGlobalConfigurationType");
            entityBehaviorProvider.Register(new FingerprintBehaviour(resolver), "SPSApplicationType");
            entityBehaviorProvider.Register(new LicensePoolEntityBehavior(resolver), "LCMLicensePoolType");
            entityBehaviorProvider.Register(new LicenseRequirementEntityBehavior(resolver), "LCMLicenseDemandType");
            // Record classes are registered under the same string keys used for behaviors. A key
            // typed differently in one place would leave that entity with a behavior but no record
            // type, or the reverse.
            IGenericRecordRepositoryProvider genericRecordRepositoryProvider = resolver.Get<IGenericRecordRepositoryProvider>();
            // Matches the key at the first behavior registration, so license model entities get
            // both their behavior and their record class.
            genericRecordRepositoryProvider.RegisterRecordType<LicenseModelRecord>("LCMLicenseModelType");
            genericRecordRepositoryProvider.RegisterRecordType<SoftwareRecord>("SPSSoftwareType");
            genericRecordRepositoryProvider.RegisterRecordType<LicenseDemandRuleRecord>("LCMLicenseDemandRuleType");
            genericRecordRepositoryProvider.RegisterRecordType<LicenseInventoryRecord>("SPSAssetTypeLicense");
            genericRecordRepositoryProvider.RegisterRecordType<FingerprintRecord>("SPSApplicationType");
            genericRecordRepositoryProvider.RegisterRecordType<LicensePoolRecord>("LCMLicensePoolType");
            genericRecordRepositoryProvider.RegisterRecordType<LicenseRequirementRecord>("LCMLicenseDemandType");

            // Passes the resolver's Get method as a delegate rather than an instance, so the
            // lookup runs each time the provider invokes it. Because IDemandsDirectFactory is
            // registered as a singleton, repeated calls resolve to that one registration.
            DemandsDirectFactoryProvider.Init(resolver.Get<IDemandsDirectFactory>);
            // Same delegate pattern for the data query factory, which is also registered as a
            // singleton above.
            DataQueryFactoryProvider.Init(resolver.Get<IDataQueryFactory>);

            // Loading the module configuration is the final step, after every registration and
            // provider setup in this method has run.
            base.LoadModuleConfig(container, "Properties.module.config");
        }
    }
}
