/*
 * Wires the service-manager business layer into the host's dependency container when Register runs
 * with a container and a resolver. It first binds service contracts to implementations, mostly as
 * plain type registrations, with two singleton-type registrations and one ready-made instance. It
 * then resolves an entity behavior provider and a generic record repository provider from the
 * resolver and keys record classes by type-name strings in both. Finally it hands the container
 * and a module config resource name to LoadModuleConfig.
 */
using Valnonex.CommonDbRecords.Contracts;
using Valnonex.Contracts.Platform.MsTeams;
using Valnonex.Contracts.ServiceManagement.ServiceContracts;
using Valnonex.Hosting.Contracts;
using Valnonex.Common;
using Valnonex.MasterData.BizLogic.Services;
using Valnonex.MsTeamsNotification.BizLogic;
using Valnonex.MsTeamsNotification.BizLogic.NotificationHelper;
using Valnonex.Pandora.Persistence.Contracts;
using Valnonex.Persistence.Contracts;
using Valnonex.ServiceManager.BizLogic.EntityBehaviors;
using Valnonex.ServiceManager.BizLogic.Services;
using Valnonex.ServiceManager.Contracts;
using Valnonex.ServiceManager.Contracts.ServiceContracts;
using Valnonex.ServiceRepository.BizLogic.Components;
using Valnonex.ServiceRepository.Contracts.Settings;
using talnerex.SPS.Config;
using CallTrackerService = Valnonex.ServiceManager.BizLogic.Services.CallTrackerService;
using IChangeService = talnerex.SPS.Contracts.ServiceManager.ServiceContracts.IChangeService;
using IKBArticleService = talnerex.SPS.Contracts.ServiceManager.ServiceContracts.IKBArticleService;
using ITaskService = talnerex.SPS.Contracts.ServiceManager.ServiceContracts.ITaskService;

namespace Valnonex.ServiceManager.BizLogic.Properties
{
    /// <summary>
    /// Stateless registrator whose only work happens inside Register; LoadModuleConfig is not
    /// defined here, so it comes from DependencyRegistratorBase.
    /// </summary>
    public sealed class DependencyRegistrator : DependencyRegistratorBase, IDependencyRegistrator
    {
        /// <summary>
        /// Steps run in a fixed sequence: container bindings, then entity behaviors, then generic
        /// record types, then LoadModuleConfig as the very last call.
        /// </summary>
        public void Register(IDependencyContainer container, IDependencyResolver resolver)
        {
            container.RegisterType<IFeedbackService, FeedbackService>();
            // IIncidentService is bound to IncidentServiceNew, while ISvmIncidentService further
            // down gets the talnerex IncidentService, so two incident implementations sit behind
            // separate contracts.
            container.RegisterType<IIncidentService, IncidentServiceNew>();
            container.RegisterType<IQueueManagementService, QueueManagementService>();
            // Two contracts here share a simple name, so both IChangeService and ITaskService are
            // fully qualified. The unqualified ITaskService, IChangeService and IKBArticleService
            // used below resolve to the talnerex.SPS versions through the using aliases at the top
            // of the file.
            container.RegisterType<Valnonex.Contracts.ServiceManagement.ServiceContracts.ITaskService, TaskService>();
            container.RegisterType<Valnonex.Contracts.ServiceManagement.ServiceContracts.IChangeService, ChangeService>();
            // This binds the aliased talnerex.SPS IChangeService to the talnerex implementation,
            // separate from the Valnonex contract on the previous line.
            container.RegisterType<talnerex.SPS.Contracts.ServiceManager.ServiceContracts.IChangeService, talnerex.ServiceManager.BizLogic.Services.ChangeService>();
            // Several talnerex implementations are bound here to Svm-prefixed contracts, with the
            // implementation class fully qualified to pick the talnerex namespace.
            container.RegisterType<ISvmIncidentService, talnerex.ServiceManager.BizLogic.Services.IncidentService>();
            container.RegisterType<IServiceManagementSettingsService, ServiceManagementSettingsService>();
            container.RegisterType<ISvmProblemService, talnerex.ServiceManager.BizLogic.Services.ProblemService>();
            container.RegisterType<IJournalService, JournalService>();
            container.RegisterType<IActivityCommunicationService, ActivityCommunicationService>();
            container.RegisterType<IActivityService, ActivityService>();
            container.RegisterType<ITicketManagementService, TicketManagementService>();
            container.RegisterType<IIncidentManagementService, IncidentManagementService>();
            container.RegisterType<IProblemManagementService, ProblemManagementService>();
            // The aliased talnerex IKBArticleService and the differently cased
            // IKbArticleManagementService on the next line are separate interfaces, and only the
            // latter uses RegisterSingletonType.
            container.RegisterType<IKBArticleService, talnerex.ServiceManager.BizLogic.Services.KBArticleService>();
            container.RegisterSingletonType<IKbArticleManagementService, KbArticleService>();
            container.RegisterType<talnerex.SPS.Contracts.ServiceManager.ServiceContracts.ICommonActivityService, talnerex.ServiceManager.BizLogic.Services.CommonActivityService>();
            container.RegisterType<ICloseTicketHelperService, CloseTicketHelperService>();
            container.RegisterType<ISendEmailService, SendEmailService>();
            // The interface is fully qualified to select the Valnonex MasterData IAccountService
            // contract.
            container.RegisterType<Valnonex.Contracts.MasterData.ServiceContracts.IAccountService, AccountService>();
            container.RegisterType<ITicketService, talnerex.ServiceManager.BizLogic.Services.TicketService>();
            container.RegisterType<ITicketClassificationService, TicketClassificationService>();
            // This ITaskService is the talnerex.SPS contract from the alias, not the one
            // registered above. Both registrations are needed because they bind different
            // interfaces.
            container.RegisterType<ITaskService, talnerex.ServiceManager.BizLogic.Services.TaskService>();
            container.RegisterType<IRatingService, RatingService>();
            container.RegisterType<IAutoTimeTrackingService, AutoTimeTrackingService>();
            container.RegisterType<ITimeTrackingService, TimeTrackingService>();
            // CallTrackerService is aliased to the Valnonex.ServiceManager.BizLogic.Services
            // implementation.
            container.RegisterType<ICallTrackerService, CallTrackerService>();
            container.RegisterType<IAnnouncementService, AnnouncementService>();
            // RegisterInstance receives one DefaultConfigurationProvider built right here instead
            // of a type for the container to construct. The interface is qualified with
            // Valnonex.Common because talnerex.SPS.Config is also imported.
            container.RegisterInstance<Valnonex.Common.IConfigurationProvider>(new DefaultConfigurationProvider());
            container.RegisterType<IGlobalConfiguration, GlobalConfiguration>();
            container.RegisterType<IServiceTimeProfileService, ServiceTimeProfileService>();
            // Besides IKbArticleManagementService, this is the only other contract registered
            // through RegisterSingletonType.
            container.RegisterSingletonType<talnerex.SPS.Contracts.ServiceManager.ServiceContracts.IWorkflowTaskService, talnerex.ServiceManager.BizLogic.Services.WorkflowTaskService>();
            container.RegisterType<ITeamsNotificationService, TeamsNotificationService>();
            container.RegisterType<ITeamsNotificationHelper, TeamsNotificationHelper>();
            container.RegisterType<IServiceHealthService, ServiceHealthService>();

            container.RegisterType<IWorkspaceService, WorkspaceService>();

            // The provider is fetched from the resolver, not registered in this method. Each
            // Register call below pairs a behavior instance with a record type and a type-name
            // string key.
            var entityBehaviorProvider = resolver.Get<IEntityBehaviorProvider>();
            // Behaviors get the resolver so they can resolve their own dependencies. The string
            // key does not follow the record class name: ProblemRecord, for example, is keyed with
            // "SPSActivityTypeGroupTicket" and TaskRecord with "SPSActivityTypeBase".
            entityBehaviorProvider.Register<GlobalConfigurationRecord>(new GlobalConfigurationEntityBehavior(resolver), "SPSGlobalConfigurationType");
            entityBehaviorProvider.Register<Entities.IncidentRecord>(
                new IncidentEntityBehavior(resolver), "SPSActivityTypeIncident"
                );

            entityBehaviorProvider.Register<Entities.ChangeRequestRecord>(
                new ChangeRequestEntityBehavior(resolver), "SVMChangeRequestType"
                );

            entityBehaviorProvider.Register<Entities.ProblemRecord>(
                new ProblemEntityBehavior(resolver), "SPSActivityTypeGroupTicket"
                );

            entityBehaviorProvider.Register<Entities.TaskRecord>(
                new TaskEntityBehavior(resolver), "SPSActivityTypeBase"
                );

            entityBehaviorProvider.Register<Entities.KbArticleRecord>(
                new KbArticleEntityBehavior(resolver), "SVMKBArticleType"
                );

            entityBehaviorProvider.Register<Entities.AnnouncementRecord>(
                new AnnouncementEntityBehavior(resolver), "SVMAnnouncementType"
                );

            // ServiceTimeProfileBehavior is the only behavior here constructed without the
            // resolver.
            entityBehaviorProvider.Register<Entities.ServiceTimeProfileRecord>(
                new ServiceTimeProfileBehavior(), "SVMServiceTimeProfileType"
                );

            entityBehaviorProvider.Register<Entities.TicketRecord>(
                new TicketEntityBehavior(resolver), "SPSActivityTypeTicket"
                );

            entityBehaviorProvider.Register<Entities.ServiceRequestRecord>(
                new ServiceRequestEntityBehavior(resolver), "SPSActivityTypeServiceRequest"
                );

            entityBehaviorProvider.Register<Entities.CalendarEntryRecord>(
                new CalendarEntryEntityBehavior(resolver), "SVMCalendarHolidayType"
                );

            // ScCategoryBehavior is registered against the base DbRecord type rather than a
            // specific record class.
            entityBehaviorProvider.Register<DbRecord>(
                new ScCategoryBehavior(resolver), "SPSScCategoryType"
                );

            entityBehaviorProvider.Register<Entities.QuickCallRecord>(
                new QuickCallEntityBehavior(resolver), "SPSQuickCallType"
                );

            // This record type comes from the Pandora persistence contracts. Along with
            // GlobalConfigurationRecord and the DbRecord registration, it gets a behavior but no
            // generic repository entry below.
            entityBehaviorProvider.Register<Valnonex.Pandora.Persistence.Contracts.ApplicationItemRecord>(
                new ApplicationBehavior(resolver), "PDRApplicationType"
                );

            // The eleven record types registered here each reuse the exact string their behavior
            // was registered with above. Keeping both strings identical keeps the behavior and
            // repository registrations aligned for each type.
            var genericRecordRepository = resolver.Get<IGenericRecordRepositoryProvider>();
            genericRecordRepository.RegisterRecordType<Entities.IncidentRecord>("SPSActivityTypeIncident");
            genericRecordRepository.RegisterRecordType<Entities.ChangeRequestRecord>("SVMChangeRequestType");
            genericRecordRepository.RegisterRecordType<Entities.ProblemRecord>("SPSActivityTypeGroupTicket");
            genericRecordRepository.RegisterRecordType<Entities.TaskRecord>("SPSActivityTypeBase");
            genericRecordRepository.RegisterRecordType<Entities.KbArticleRecord>("SVMKBArticleType");
            genericRecordRepository.RegisterRecordType<Entities.CalendarEntryRecord>("SVMCalendarHolidayType");
            genericRecordRepository.RegisterRecordType<Entities.AnnouncementRecord>("SVMAnnouncementType");
            genericRecordRepository.RegisterRecordType<Entities.ServiceTimeProfileRecord>("SVMServiceTimeProfileType");
            genericRecordRepository.RegisterRecordType<Entities.TicketRecord>("SPSActivityTypeTicket");
            genericRecordRepository.RegisterRecordType<Entities.ServiceRequestRecord>("SPSActivityTypeServiceRequest");
            genericRecordRepository.RegisterRecordType<Entities.QuickCallRecord>("SPSQuickCallType");

            // Runs after every registration above, so it sees the container already holding all
            // the bindings made in this method.
            LoadModuleConfig(container, "Properties.module.config");
        }
    }
}
