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
            // portal order service and legacy service manager task service (the 010 registrator may replace the latter)
            container.RegisterSingletonType<talnerex.SPS.Contracts.Portal.ServiceContracts.ISelfServiceOrder, talnerex.SPS.Portal.SelfServiceOrderService>();
            container.RegisterType<talnerex.SPS.Contracts.ServiceManager.ServiceContracts.ITaskService, talnerex.ServiceManager.BizLogic.Services.TaskService>();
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
        }

        /// <summary>Creates the in-process database and runs the seed SQL file (a path; none: empty database).</summary>
        public static void Seed(string seedSqlPath)
        {
            SqlDb.Seed(seedSqlPath);
        }
    }
}
