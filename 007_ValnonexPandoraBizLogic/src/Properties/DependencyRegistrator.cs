/*
 * Registers the Pandora business-logic layer with the dependency container at startup. Register
 * first maps service interfaces to implementations and loads further mappings from
 * Properties.module.config. It then uses the resolver to extend three shared providers: the entity
 * behaviour provider, which gets per-type behaviours keyed by entity type names plus three global
 * behaviours; the generic record repository provider, which gets a record class for each type
 * name; and the JSON adapter provider. Order matters because the alias factories, the behaviours
 * built with the resolver, and the Get calls in the second half all depend on the container
 * mappings being in place first. The method ends by activating the configuration package license
 * manager and initializing dashboards, after everything else is set up.
 */
using System;
using Valnonex.Auth.Contracts;
using Valnonex.BizLogic.Client;
using Valnonex.Common.Implementation.Cache;
using Valnonex.Contracts.Common.Caching;
using Valnonex.Contracts.Common.Security;
using Valnonex.DataLayer.Persistence.Services;
using Valnonex.Email.Contracts;
using Valnonex.Hosting.Contracts;
using Valnonex.InfoUtils;
using Valnonex.Pandora.BizLogic.Audience;
using Valnonex.Pandora.BizLogic.BackgroundProcessLocalization;
using Valnonex.Pandora.BizLogic.Behaviors;
using Valnonex.Pandora.BizLogic.ChangeSession;
using Valnonex.Pandora.BizLogic.ConfigurationProject;
using Valnonex.Pandora.BizLogic.ConfigurationProject.Layout;
using Valnonex.Pandora.BizLogic.ConfigurationProject.Layout.Exporter;
using Valnonex.Pandora.BizLogic.ConfigurationProject.Licensing;
using Valnonex.Pandora.BizLogic.ConfigurationProject.Schema.Exporter;
using Valnonex.Pandora.BizLogic.ConfigurationProject.ScriptGeneration;
using Valnonex.Pandora.BizLogic.ConfigurationProject.ScriptGeneration.Exporter;
using Valnonex.Pandora.BizLogic.ConfigurationProject.ScriptGeneration.Utils;
using Valnonex.Pandora.BizLogic.ConfigurationProject.Validation;
using Valnonex.Pandora.BizLogic.ContentWidget;
using Valnonex.Pandora.BizLogic.ContentWidget.Customization;
using Valnonex.Pandora.BizLogic.ContentWidget.LayoutGenerator;
using Valnonex.Pandora.BizLogic.CustomFilterExpression;
using Valnonex.Pandora.BizLogic.Dashboard;
using Valnonex.Pandora.BizLogic.DataQuery;
using Valnonex.Pandora.BizLogic.Export;
using Valnonex.Pandora.BizLogic.FeatureTracking;
using Valnonex.Pandora.BizLogic.Generic;
using Valnonex.Pandora.BizLogic.Help;
using Valnonex.Pandora.BizLogic.Licensing;
using Valnonex.Pandora.BizLogic.TorreBex.TypeMapping;
using Valnonex.Pandora.BizLogic.PermissionsTracking;
using Valnonex.Pandora.BizLogic.Reports;
using Valnonex.Pandora.BizLogic.Search;
using Valnonex.Pandora.BizLogic.Security;
using Valnonex.Pandora.BizLogic.Security.ObjectAccess;
using Valnonex.Pandora.BizLogic.Workspace;
using Valnonex.Pandora.Contracts;
using Valnonex.Pandora.Contracts.Audience;
using Valnonex.Pandora.Contracts.ConfigurationProject;
using Valnonex.Pandora.Contracts.ContentWidget;
using Valnonex.Pandora.Contracts.ContentWidget.Dashboard;
using Valnonex.Pandora.Contracts.ContentWidget.Widget;
using Valnonex.Pandora.Contracts.ControlDescriptors;
using Valnonex.Pandora.Contracts.CustomFilterExpression;
using Valnonex.Pandora.Contracts.DataQuery;
using Valnonex.Pandora.Contracts.DataQuery.Filter;
using Valnonex.Pandora.Contracts.FeatureTracking;
using Valnonex.Pandora.Contracts.Generic;
using Valnonex.Pandora.Contracts.Licensing;
using Valnonex.Pandora.Contracts.PermissionsTracking;
using Valnonex.Pandora.Contracts.RequestHistory;
using Valnonex.Pandora.Contracts.Reports;
using Valnonex.Pandora.Contracts.Search;
using Valnonex.Pandora.Contracts.Security;
using Valnonex.Pandora.Contracts.Security.ObjectAccess;
using Valnonex.Pandora.Contracts.Workspace;
using Valnonex.Pandora.Persistence.Contracts;
using Valnonex.Pandora.Persistence.Contracts.ConfigurationProject.Entities;
using Valnonex.Pandora.Persistence.Contracts.ContentWidget;
using Valnonex.Pandora.Persistence.Contracts.ContentWidget.Entities;
using Valnonex.Pandora.Persistence.Contracts.ContentWidget.Entities.Dashboard;
using Valnonex.Pandora.Persistence.Contracts.ContentWidget.Entities.Widget;
using Valnonex.Pandora.Persistence.Contracts.DataQuery;
using Valnonex.Pandora.Persistence.Contracts.DataQuery.Entities;
using Valnonex.Pandora.Persistence.Contracts.Entities;
using Valnonex.Pandora.Persistence.Contracts.Entities.AI;
using Valnonex.Pandora.Persistence.Contracts.Entities.Workspace;
using Valnonex.Pandora.Persistence.Contracts.ServerService;
using Valnonex.Persistence.Contracts;
using Valnonex.ServiceConnection.Contracts;
using Valnonex.Services.Description;
using Valnonex.Services.Description.Contracts;
using Valnonex.Services.Description.Contracts.XML;
using Valnonex.StorageService.Contracts;
using Valnonex.WebApi.Contracts;
using talnerex.SPS.Utility.Export;

namespace Valnonex.Pandora.BizLogic.Properties
{
	/// <summary>
	/// Registrar for this assembly's services. LoadModuleConfig, called below, is not declared in
	/// this class, so it comes from DependencyRegistratorBase.
	/// </summary>
	public sealed class DependencyRegistrator : DependencyRegistratorBase, IDependencyRegistrator
	{
		/// <summary>
		/// Mappings go into container and are read back through resolver. The alias factories and
		/// the Get calls further down only work if registrations made on container are visible
		/// through resolver. IEntityBehaviorProvider, IGenericRecordRepositoryProvider,
		/// IJsonAdapterProvider and EntityEnumerationJsonAdapter are not registered in the lines of
		/// this method. They have to be resolvable by the time the second half runs, either through
		/// other registrars or through the module config.
		/// </summary>
		public void Register(IDependencyContainer container, IDependencyResolver resolver)
		{
			// Two registration variants are mixed through this list, RegisterSingletonType and
			// RegisterType. The variant decides the lifetime the container applies to the service,
			// so keep it when moving or copying a line.
			container.RegisterSingletonType<IDataQueryFilterService, DataQueryFilterService>();
			container.RegisterSingletonType<IAudienceDimensions, AudienceDimensions>();
			container.RegisterSingletonType<IAudienceManager, AudienceManager>();
			container.RegisterSingletonType<ILicenseCheck, LicenseCheck>();
			container.RegisterSingletonType<IWebApiExplorerFactory, WebApiExplorerFactory>();
			container.RegisterSingletonType<IWebApiExplorer, WebApiExplorer>();
			container.RegisterSingletonType<ISqlDataQueryService, SqlDataQueryService>();
			container.RegisterSingletonType<IDataQueryService, DataQueryService>();
			container.RegisterSingletonType<IDataQueryAnalysisService, DataQueryAnalysisService>();
			container.RegisterType<IWebServiceManager, WebServiceManager>();
			container.RegisterType<IServiceManager, ServiceManager>();
			container.RegisterSingletonType<IWebServiceRepositorySecurity, WebServiceRepositorySecurity>();
			container.RegisterType<IContentWidgetListService, ContentWidgetListService>();
			container.RegisterType<IContentWidgetDialogService, ContentWidgetDialogService>();
			container.RegisterSingletonType<IContentWidgetCommonService, ContentWidgetCommonService>();
			// This is not a second class. The factory hands out whatever the resolver returns for
			// IContentWidgetCommonService, registered on the line before, so both interfaces are
			// served from that one registration. The lambda runs when the alias is resolved, not
			// while registering, so the target mapping only has to exist by then.
			container.RegisterSingletonType<IContentWidgetService>(_ => resolver.Get<IContentWidgetCommonService>());
			container.RegisterSingletonType<IContentWidgetSecurityService, ContentWidgetSecurityService>();
			container.RegisterSingletonType<IContentWidgetSourceFilterService, ContentWidgetSourceFilterService>();
			container.RegisterSingletonType<IControlDescriptorService, ControlDescriptorService>();
			// Same alias pattern: IControlDescriptorGetter is served by the
			// IControlDescriptorService registration from the previous line rather than by a
			// registration of its own.
			container.RegisterSingletonType<IControlDescriptorGetter>(_ => resolver.Get<IControlDescriptorService>());
			container.RegisterSingletonType<IContentWidgetTemplateService, ContentWidgetTemplateService>();
			// Alias again: localization requests for content widget templates go to the
			// IContentWidgetTemplateService registration above.
			container.RegisterSingletonType<IContentWidgetTemplateLocalization>(_ => resolver.Get<IContentWidgetTemplateService>());
			container.RegisterSingletonType<IWidgetLocalization, WidgetLocalization>();
			container.RegisterSingletonType<ITemplateManager, TemplateManagerProxy>();
			container.RegisterSingletonType<ITranslationService, TranslationService>();
			container.RegisterSingletonType<IMapService, MapService>();
			container.RegisterSingletonType<IConcurrencyTrackingService, ConcurrencyTrackingService>();
			container.RegisterSingletonType<INavigationService, NavigationService>();
			container.RegisterSingletonType<IActionService, Valnonex.Pandora.BizLogic.Action.ActionService>();
			container.RegisterSingletonType<Valnonex.Contracts.Common.IBackgroundProcessManager, BackgroundProcessManager>();
			container.RegisterSingletonType<IStringLocalizer, GrmStringLocalizer>();
			container.RegisterSingletonType<IGlobalResourceManager, GrmBasedGlobalResourceManager>();
			container.RegisterSingletonType<IConcurrencyService, ConcurrencyService>();
			container.RegisterSingletonType<IDirectoryConcurrencyService, DirectoryConcurrencyService>();
			container.RegisterType<IXmlScriptCompactor, XmlScriptCompactor>();
			container.RegisterSingletonType<ISolutionBuilderChangeSession, SolutionBuilderChangeSessionService>();
			container.RegisterType<IArchiveCreator, ArchiveCreator>();
			container.RegisterSingletonType<IGenericDataExporter, GenericDataExporter>();
			// Five implementations share IUpdateChangeCollector, so each is registered under its
			// own name ("Layout", "GlobalLocalization", "Pickup", "Workflow", "Object"). A lookup
			// by interface alone does not identify one of them; callers pick an implementation by
			// name.
			container.RegisterSingletonType<IUpdateChangeCollector, LayoutChangeCollector>("Layout");
			container.RegisterSingletonType<IUpdateChangeCollector, GlobalLocalizationChangeCollector>("GlobalLocalization");
			container.RegisterSingletonType<IUpdateChangeCollector, Valnonex.Pandora.BizLogic.ConfigurationProject.DataChanges.PickupChangeCollector>("Pickup");
			container.RegisterSingletonType<IUpdateChangeCollector, Valnonex.Pandora.BizLogic.ConfigurationProject.DataChanges.WorkflowChangeCollector>("Workflow");
			container.RegisterSingletonType<IUpdateChangeCollector, Valnonex.Pandora.BizLogic.ConfigurationProject.DataChanges.ObjectChangeCollector>("Object");
			// Two named implementations of ISolutionBuilderChangeObserver, "Recorder" and
			// "ConfigurationProject". Adding another observer means adding another name here.
			container.RegisterSingletonType<ISolutionBuilderChangeObserver, SolutionBuilderChangeObserver>("Recorder");
			container.RegisterSingletonType<ISolutionBuilderChangeObserver, Valnonex.Pandora.BizLogic.ConfigurationProject.DataChanges.ConfigurationProjectChangeObserver>(
				"ConfigurationProject");
			// The observer fabric is registered after the named observers it sits beside. It has
			// no name, unlike the observers.
			container.RegisterSingletonType<ISolutionBuilderChangeObserverFabric, SolutionBuilderChangeObserverFabric>();
			// The schema observers reuse the names "Recorder" and "ConfigurationProject" under a
			// different interface. A lookup therefore needs both the interface and the name to
			// reach one of them.
			container.RegisterSingletonType<ISchemaChangeObserver, ChangeSessionSchemaObserver>("Recorder");
			container.RegisterSingletonType<ISchemaChangeObserver, Valnonex.Pandora.BizLogic.ConfigurationProject.Schema.ConfigurationProjectSchemaObserver>("ConfigurationProject");
			container.RegisterSingletonType<IConfigurationProjectChangeFabric, ConfigurationProjectChangeFabric>();
			container.RegisterType<IScriptGeneratorFabric, ScriptGeneratorFabric>();
			container.RegisterSingletonType<IPackageGenerator, PackageGenerator>();
			container.RegisterSingletonType<IFilePackageGenerator, FilePackageGenerator>();
			// The two package file adders are named "Scripts" and "PackageInfo". They use
			// RegisterType, while the package generators just above use the singleton variant.
			container.RegisterType<IPackageFileAdder, InstallationScriptsAdder>("Scripts");
			container.RegisterType<IPackageFileAdder, PackageInfoAdder>("PackageInfo");
			container.RegisterSingletonType<IAssemblyHelper, AssemblyHelper>();
			container.RegisterType<IDirectoryService, DirectoryService>();
			container.RegisterType<IEntityDataService, EntityDataService>();
			container.RegisterType<IEntityAccessService, Valnonex.Pandora.BizLogic.EntityAccessService>();
			container.RegisterType<IUiManager, UiManager>();
			container.RegisterType<ILayoutGeneratorService, LayoutGenerator>();
			container.RegisterSingletonType<IApplicationService, ApplicationService>();
			container.RegisterSingletonType<ICustomWorkspaceService, CustomWorkspaceService>();
			container.RegisterSingletonType<IUserService, UserService>();
			container.RegisterType<IExportManager, ExportManager>();
			container.RegisterType<IThemeService, ThemeService>();
			container.RegisterType<IDocumentSkinService, DocumentSkinService>();
			container.RegisterType<IPandoraUserProfile, PandoraUserProfile>();
			container.RegisterType<IObjectLinkService, ObjectLinkService>();
			container.RegisterType<IResourcesService, ResourcesService>();
			container.RegisterType<IUserRoleService, UserRoleService>();
			container.RegisterType<IRoleSecurityGateway, RoleSecurityGatewayService>();
			container.RegisterType<ILocalizationImporter, LocalizationImporter>();
			container.RegisterType<ILocalizationExporter, LocalizationExporter>();
			container.RegisterType<IExcelHelper, ExcelHelper>();
			container.RegisterType<ILocalizationSettingsManager, LocalizationSettingsManager>();
			container.RegisterSingletonType<IDataDescriptorBuilder, DataDescriptorBuilder>();
			container.RegisterSingletonType<IUserStorageService, UserStorageService>();
			container.RegisterSingletonType<IRequestHistoryService, RequestHistoryService>();
			container.RegisterSingletonType<IFragmentService, FragmentService>();
			container.RegisterType<IPrincipalManager, SpsPrincipalManager>();
			container.RegisterType<IObjectAccessProvider, AccessProvider>();
			container.RegisterSingletonType<IObjectService, ObjectService>();
			container.RegisterSingletonType<IWizardSchemaService, WizardSchemaService>();
			container.RegisterType<ILayoutObjectHelper, LayoutObjectHelper>();
			container.RegisterType<ILayoutExporter, LayoutExporter>();
			container.RegisterType<IPickupDataExporter, PickupDataExporter>();
			container.RegisterSingletonType<IConfigurationProjectValidation, ConfigurationProjectValidation>();
			container.RegisterSingletonType<IConfigurationProjectService, ConfigurationProjectService>();
			container.RegisterSingletonType<IChangeOrderArranger, ChangeOrderArranger>();
			container.RegisterSingletonType<ISearchService, SearchService>();
			container.RegisterSingletonType<IODataWebOperationSubstitution, ODataWebOperationSubstitution>();
			container.RegisterSingletonType<IPrintLayoutService, PrintLayoutService>();
			container.RegisterType<ISqlStorageService, SqlStorageService>();
			container.RegisterSingletonType<IOfficePreviewService, OfficePreviewService>();
			container.RegisterSingletonType<ILicenseService, LicenseService>();
			container.RegisterSingletonType<ILicenseCertificatesManager, LicenseCertificatesManager>();
			container.RegisterSingletonType<ILicenseSubscriptionsManager, LicenseSubscriptionsManager>();
			container.RegisterSingletonType<ICustomFilterExpressionService, CustomFilterExpressionService>();
			container.RegisterSingletonType<IWidgetInstanceService, WidgetInstanceService>();
			container.RegisterSingletonType<IWidgetService, WidgetService>();
			container.RegisterSingletonType<IWidgetCategoryService, WidgetCategoryService>();
			container.RegisterSingletonType<IDashboardService, DashboardService>();
			container.RegisterSingletonType<IWorkspaceService, WorkspaceService>();
			container.RegisterType<IUserRolePermissionsTracker, UserRolePermissionsTracker>();
			container.RegisterType<IFeatureTrackingService, FeatureTrackingService>();
			container.RegisterSingletonType<ITorreBexTypeMapping, TorreBexTypeMapping>();
			container.RegisterType<IUserInfoService, UserInfoService>();
			container.RegisterSingletonType<IWorkspaceFilterService, WorkspaceFilterService>();
			container.RegisterType<IReportService, ReportService>();
			container.RegisterType<IHamletAvailabilityService, HamletAvailabilityService>();
			container.RegisterSingletonType<IGlobalCache, GlobalCache>();
			
			// Reverse dependencies are registered via Module.config file
			LoadModuleConfig(container, "Properties.module.config");

			// Resolved only after the mappings and the module config are loaded, so behaviours
			// created with the resolver can reach every service registered above. Each behaviour
			// is handed the resolver itself rather than already-resolved services.
			var entityBehaviorProvider = resolver.Get<IEntityBehaviorProvider>();

			// Each Register call binds one behaviour instance to an entity type key. The keys are
			// plain strings and must be spelled exactly as the type names the provider is later
			// asked for. The record registrations below use the same strings.
			entityBehaviorProvider.Register(
				new WebServerBehaviour(resolver),
				"PLSLWebServerType");

			entityBehaviorProvider.Register(
				new WebServiceBehaviour(resolver),
				"PLSLServiceTypeWebAPI");

			// PLSLWebServiceOperationType is registered here and again near the end with
			// ServiceOperationBehavior, so this key receives two Register calls.
			entityBehaviorProvider.Register(
				new WebServiceOperationBehaviour(resolver),
				"PLSLWebServiceOperationType");

			entityBehaviorProvider.Register(
				new ApplicationBehavior(resolver),
				"PDRApplicationType");

			entityBehaviorProvider.Register(
				new ThemeBehavior(resolver),
				"PDRThemeType");

			entityBehaviorProvider.Register(
				new DocumentSkinBehaviour(resolver),
				"PDREmailSkinType");

			entityBehaviorProvider.Register(
				new NavigationEntityBehavior(resolver),
				"PDRNavigationItemType");

			entityBehaviorProvider.Register(
				new ActionEntityBehaviour(resolver),
				"PDRActionType");

			entityBehaviorProvider.Register(
				new DataQueryEntityBehavior(resolver),
				"PDRDataQueryType");

			entityBehaviorProvider.Register(
				new ContentWidgetListBehavior(resolver),
				"PDRContentWidgetTypeList");

			entityBehaviorProvider.Register(
				new ContentWidgetDialogBehavior(resolver),
				"PDRContentWidgetTypeDialog");

			entityBehaviorProvider.Register(
				new ContentWidgetObjectDetailsBehavior(resolver),
				"PDRContentWidgetTypeObjectDetails");

			entityBehaviorProvider.Register(
				new ContentWidgetWizardBehavior(resolver),
				"PDRContentWidgetTypeWizard");

			// The two email-related keys are handled by different classes:
			// PDRContentWidgetTypeEmail goes to the document template behaviour here, and
			// DWPEmailDescriptorType goes to EmailBehavior on the next call.
			entityBehaviorProvider.Register(
				new ContentWidgetDocumentTemplateBehavior(resolver),
				"PDRContentWidgetTypeEmail");

			entityBehaviorProvider.Register(
				new EmailBehavior(resolver),
				"DWPEmailDescriptorType");

			entityBehaviorProvider.Register(
				new ContentWidgetLandingPageBehavior(resolver),
				"PDRContentWidgetTypeLandingPage");

			entityBehaviorProvider.Register(
				new ControlDescriptorBehaviour(resolver),
				"PDRControlDescriptorType");

			entityBehaviorProvider.Register(
				new ContentWidgetTemplateBehavior(resolver),
				"PDRContentWidgetTemplateType");

			entityBehaviorProvider.Register(
				new ContentWidgetTemplateViewBehaviour(resolver),
				"PDRContentWidgetTemplateViewType");

			entityBehaviorProvider.Register(
				new DataQueryFilterBehavior(resolver),
				"PDRDataQueryFilterType");

			entityBehaviorProvider.Register(
				new StructureBehavior(resolver),
				"PDRContentStructureType");

			entityBehaviorProvider.Register(
				new EmailSignatureBehaviour(resolver),
				"SVMEmailSignatureType");

			entityBehaviorProvider.Register(
				new SystemCultureEntityBehavior(resolver),
				"SPSSystemCultureType");

			entityBehaviorProvider.Register(
				new ConfigurationProjectEntityBehavior(resolver),
				"PDRConfigurationProjectType");

			// SPSGlobalConfigurationType gets a behaviour here but, unlike every other key in this
			// list, no record type in the block below.
			entityBehaviorProvider.Register(
				new GlobalConfigurationEntityBehavior(resolver),
				"SPSGlobalConfigurationType");

			entityBehaviorProvider.Register(
				new UserRoleBehavoir(resolver),
				"SPSSecurityTypeRole");

			entityBehaviorProvider.Register(
				new PrintLayoutBehavior(resolver),
				"PDRPrintLayoutType");

			entityBehaviorProvider.Register(
				new WidgetCategoryBehaviour(resolver),
				"PDRWidgetCategoryType");

			entityBehaviorProvider.Register(
				new WidgetBehaviour(resolver),
				"PDRContentWidgetTypeWidget");

			// Second behaviour for PLSLWebServiceOperationType, after
			// WebServiceOperationBehaviour. It is the only keyed behaviour here built without the
			// resolver.
			entityBehaviorProvider.Register(
				new Valnonex.Pandora.BizLogic.Behaviors.ServiceOperationBehavior(),
				"PLSLWebServiceOperationType");

			entityBehaviorProvider.Register(
				new AiServiceProviderBehavior(resolver),
				"DWPAIServiceProviderType");

			entityBehaviorProvider.Register(
				new AiFunctionBehavior(resolver),
				"DWPAIFunctionType");

			entityBehaviorProvider.Register(
				new WorkspaceBehaviour(resolver),
				"ESMWorkspaceType");

			// Global behaviours are registered without a type key, unlike the calls above.
			// GenericHtmlSanitizeBehavior is the only one of the three constructed without the
			// resolver.
			entityBehaviorProvider.RegisterGlobal(new CommonObjectChangeTrackingBehaviour(resolver));
			entityBehaviorProvider.RegisterGlobal(new ConcurrencyTrackingBehavior(resolver));
			entityBehaviorProvider.RegisterGlobal(new GenericHtmlSanitizeBehavior());

			// Each RegisterRecordType call names the record class the generic record repository
			// uses for one entity type key. When adding an entity type, the key here must match
			// the string used in its behaviour registration above.
			var recordRepositoryProvider = resolver.Get<IGenericRecordRepositoryProvider>();

			// The record classes come from several namespaces, some under Persistence.Contracts
			// and some under Persistence.Contracts.Entities. Each is written fully qualified, so
			// the namespace shown is the one actually bound.
			recordRepositoryProvider.RegisterRecordType<Valnonex.Pandora.Persistence.Contracts.Entities.UserRoleRecord>(
				"SPSSecurityTypeRole");

			recordRepositoryProvider.RegisterRecordType<Valnonex.Pandora.Persistence.Contracts.ServerRecord>(
				"PLSLWebServerType");

			recordRepositoryProvider.RegisterRecordType<Valnonex.Pandora.Persistence.Contracts.ServiceRecord>(
				"PLSLServiceTypeWebAPI");

			recordRepositoryProvider.RegisterRecordType<Valnonex.Pandora.Persistence.Contracts.ServiceOperationRecord>(
				"PLSLWebServiceOperationType");

			recordRepositoryProvider.RegisterRecordType<Valnonex.Pandora.Persistence.Contracts.ApplicationItemRecord>(
				"PDRApplicationType");

			recordRepositoryProvider.RegisterRecordType<Valnonex.Pandora.Persistence.Contracts.NavigationItemRecord>(
				"PDRNavigationItemType");

			recordRepositoryProvider.RegisterRecordType<Valnonex.Pandora.Persistence.Contracts.Entities.ActionRecord>(
				"PDRActionType");

			recordRepositoryProvider.RegisterRecordType<Valnonex.Pandora.Persistence.Contracts.ContentWidgetTemplateViewRecord>(
				"PDRContentWidgetTemplateViewType");

			recordRepositoryProvider.RegisterRecordType<Valnonex.Pandora.Persistence.Contracts.ContentWidgetTemplateRecord>(
				"PDRContentWidgetTemplateType");

			recordRepositoryProvider.RegisterRecordType<Valnonex.Pandora.Persistence.Contracts.ContentWidgetListRecord>(
				"PDRContentWidgetTypeList");

			recordRepositoryProvider.RegisterRecordType<Valnonex.Pandora.Persistence.Contracts.ContentWidgetDialogRecord>(
				"PDRContentWidgetTypeDialog");

			recordRepositoryProvider.RegisterRecordType<Valnonex.Pandora.Persistence.Contracts.ContentWidgetObjectDetailsRecord>(
				"PDRContentWidgetTypeObjectDetails");

			recordRepositoryProvider.RegisterRecordType<Valnonex.Pandora.Persistence.Contracts.ContentWidgetLandingPageRecord>(
				"PDRContentWidgetTypeLandingPage");

			recordRepositoryProvider.RegisterRecordType<Valnonex.Pandora.Persistence.Contracts.ContentWidgetWizardRecord>(
				"PDRContentWidgetTypeWizard");

			// DWPEmailDescriptorType and PDRContentWidgetTypeEmail map to two different record
			// classes, EmailRecord and ContentWidgetDocumentTemplateRecord. This matches the two
			// different behaviours those keys received above.
			recordRepositoryProvider.RegisterRecordType<Valnonex.Pandora.Persistence.Contracts.EmailRecord>(
				"DWPEmailDescriptorType");
			recordRepositoryProvider.RegisterRecordType<Valnonex.Pandora.Persistence.Contracts.Entities.ContentWidgetDocumentTemplateRecord>(
				"PDRContentWidgetTypeEmail");

			recordRepositoryProvider.RegisterRecordType<Valnonex.Pandora.Persistence.Contracts.DataQueryRecord>(
				"PDRDataQueryType");
			recordRepositoryProvider.RegisterRecordType<Valnonex.Pandora.Persistence.Contracts.Entities.DataQueryFilterRecord>(
				"PDRDataQueryFilterType");

			recordRepositoryProvider.RegisterRecordType<Valnonex.Pandora.Persistence.Contracts.ControlDescriptorRecord>(
				"PDRControlDescriptorType");
			recordRepositoryProvider.RegisterRecordType<Valnonex.Pandora.Persistence.Contracts.Entities.StructureRecord>(
				"PDRContentStructureType");
			recordRepositoryProvider.RegisterRecordType<Valnonex.Pandora.Persistence.Contracts.Entities.EmailSignatureRecord>(
				"SVMEmailSignatureType");

			recordRepositoryProvider.RegisterRecordType<Valnonex.Pandora.Persistence.Contracts.Entities.SystemCultureRecord>(
				"SPSSystemCultureType");

			recordRepositoryProvider.RegisterRecordType<Valnonex.Pandora.Persistence.Contracts.Entities.ThemeRecord>(
				"PDRThemeType");
			recordRepositoryProvider.RegisterRecordType<Valnonex.Pandora.Persistence.Contracts.Entities.DocumentSkinRecord>(
				"PDREmailSkinType");

			// ConfigurationProjectRecord is taken from the ConfigurationProject.Entities
			// namespace, paired with the PDRConfigurationProjectType key that
			// ConfigurationProjectEntityBehavior also uses.
			recordRepositoryProvider.RegisterRecordType<Valnonex.Pandora.Persistence.Contracts.ConfigurationProject.Entities.ConfigurationProjectRecord>(
				"PDRConfigurationProjectType");
			recordRepositoryProvider.RegisterRecordType<Valnonex.Pandora.Persistence.Contracts.PrintLayoutRecord>(
				"PDRPrintLayoutType");

			recordRepositoryProvider.RegisterRecordType<Valnonex.Pandora.Persistence.Contracts.Entities.WidgetRecord>(
				"PDRContentWidgetTypeWidget");

			recordRepositoryProvider.RegisterRecordType<Valnonex.Pandora.Persistence.Contracts.Entities.WidgetCategoryRecord>(
				"PDRWidgetCategoryType");

			recordRepositoryProvider.RegisterRecordType<Valnonex.Pandora.Persistence.Contracts.Entities.AIServiceProviderRecord>(
				"DWPAIServiceProviderType");

			recordRepositoryProvider.RegisterRecordType<Valnonex.Pandora.Persistence.Contracts.Entities.AIFunctionRecord>(
				"DWPAIFunctionType");

			recordRepositoryProvider.RegisterRecordType<Valnonex.Pandora.Persistence.Contracts.Entities.WorkspaceRecord>(
				"ESMWorkspaceType");

			var adapterProvider = resolver.Get<Common.Json.IJsonAdapterProvider>();

			// A null reader adapter for EntityEnumeration is read as no adapter registered yet,
			// and only then is one added. A second run of Register, or an adapter added earlier by
			// other code, leaves the existing one in place.
			if (adapterProvider.GetReaderAdapter<EntityEnumeration>() == null) // double registration is not allowed.
			{
				// The adapter is obtained from the resolver rather than constructed with new, so
				// the container supplies whatever it depends on.
				adapterProvider.Register(resolver.Get<EntityEnumerationJsonAdapter>());
			}

			// Runs after all mappings, behaviours, record types and the JSON adapter are in place,
			// so ConfigurationPackageLicenseManager is activated against a complete registry. No
			// reference to it is kept here.
			resolver.Activate(typeof(ConfigurationPackageLicenseManager));

			// Last step of Register. Dashboard initialization receives the resolver and can use
			// any service registered in this method or loaded from the module config.
			DashboardInitializer.Initialize(resolver);
		}
	}
}
