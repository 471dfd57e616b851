/*
 * Keeps service operation records and the virtual route table in step. Before an add or modify it
 * validates the route template of scripted operations and derives their request and response
 * contracts and supported operation from the script and return type. It deletes the operation's
 * route before a removal and after a modification, and registers routes again after an add or
 * modify from data loaded by IServiceManager. A modification therefore replaces the route: delete,
 * base handling, then add.
 */
using System;
using System.Linq;
using Valnonex.Common;
using Valnonex.Hosting.Contracts;
using Valnonex.Pandora.BizLogic.DynamicOperations;
using Valnonex.Pandora.Contracts;
using Valnonex.Pandora.Contracts.Operations;
using Valnonex.Pandora.Persistence.Contracts;
using Valnonex.Pandora.Persistence.Contracts.Entities;
using Valnonex.Persistence;
using Valnonex.Persistence.Contracts;
using Valnonex.Powershell.Contracts.Operations;
using Valnonex.Powershell.Contracts.Operations.TypeMapper;
using Valnonex.Services.Description.Contracts;

namespace Valnonex.Pandora.BizLogic.Behaviors
{
    /// <summary>
    /// Handles all events related to WebServiceOperation entity SolutionBuilder objects
    /// </summary>
    public class WebServiceOperationBehaviour : CommonSolutionBuilderBehavior<ServiceOperationRecord>
    {
        /// <summary>
        /// Used for every service lookup in this class.
        /// </summary>
        private readonly IDependencyResolver _dependencyResolver;

        public WebServiceOperationBehaviour(IDependencyResolver dependencyResolver) : base(dependencyResolver)
        {
            _dependencyResolver = dependencyResolver;
        }

        public override void OnAdding(ServiceOperationRecord dbRecord, BehaviorActionContext context)
        {
            base.OnAdding(dbRecord, context);

            // Route validation runs before contract generation, so a bad route fails the change
            // before the script is parsed.
            EnsureValidRouteForScriptedOperations(dbRecord);
            EnsureContractsForScriptedOperations(dbRecord);
        }

        public override void OnModifing(ServiceOperationRecord dbRecord, BehaviorActionContext context)
        {
            base.OnModifing(dbRecord, context);

            EnsureValidRouteForScriptedOperations(dbRecord);
            EnsureContractsForScriptedOperations(dbRecord);
        }

        public override void OnRemoving(ServiceOperationRecord dbRecord, BehaviorActionContext context)
        {
            EnsureRouteDeleted(dbRecord);

            base.OnRemoving(dbRecord, context);
        }

        public override void OnAdded(ServiceOperationRecord dbRecord, BehaviorActionContext context)
        {
            base.OnAdded(dbRecord, context);

            // Runs after base.OnAdded; routes are built from what IServiceManager loads for
            // dbRecord.Id, not from the record's own fields.
            EnsureRouteAdded(dbRecord);
        }
        public override void OnModified(ServiceOperationRecord dbRecord, BehaviorActionContext context)
        {
            // Handle Delete and Add together, i.e. update
            EnsureRouteDeleted(dbRecord);
            base.OnModified(dbRecord, context);
            EnsureRouteAdded(dbRecord);
        }
        
        /// <summary>
        /// populates all required contracts and related fields, when IsScripted flag is set on an operation.
        /// </summary>
        /// <param name="dbRecord"></param>
        private void EnsureContractsForScriptedOperations(ServiceOperationRecord dbRecord)
        {
            // Non-scripted operations are left untouched here.
            if (dbRecord.Operation.IsScripted)
            {
                var paramParserFactory = _dependencyResolver.Get<IPowershellParamParserFactory>();
                var paramParser = paramParserFactory.Create(dbRecord.Operation.Script);
                // Contracts come from the script's parameters plus the declared return type and
                // array flag, and they overwrite any contracts already on the record.
                var contracts = OperationPowershellContractFactory.CreateContracts(paramParser, dbRecord.Operation.ReturnType, dbRecord.Operation.IsArray);
                dbRecord.Operation.RequestContract = contracts.requestContract;
                dbRecord.Operation.ResponseContract = contracts.responseContract;

                var returnType = new PowershellMapper(dbRecord.Operation.ReturnType);
                // A void return type gives None; otherwise IsArray selects GetList over GetSingle,
                // e.g. a non-void return with IsArray true yields GetList.
                dbRecord.Operation.SupportedOperation = returnType.IsVoid() ? (byte)SupportedOperation.None : dbRecord.Operation.IsArray ? (byte)SupportedOperation.GetList : (byte)SupportedOperation.GetSingle;
            }
        }

        private void EnsureRouteAdded(ServiceOperationRecord dbRecord)
        {
            var routeConfigurator = _dependencyResolver.Get<IVirtualRouteProviderConfigurator>();
            var serviceManager = _dependencyResolver.Get<IServiceManager>();
            
            // Makes two independent registrations under the same operation id. A scripted
            // operation gets a loopback route with no base URL. If the operation also appears
            // among the queue proxy operations, it gets a proxy route with base URL, request
            // contract, worker and timeout settings.
            var op = serviceManager.LoadScriptedOperation(dbRecord.Id);
            if (op.IsScripted)
            {
                routeConfigurator.AddQueueProxyRoute(op.Id, op.RelativePath, op.ServiceObjId, op.ImplementationType, null, op.ServiceName, op.ActionName, op.HttpMethod, isLoopback: true,
                    responsePlainText: op.ResponsePlainText);
            }
            
            // Loads every queue proxy operation and filters by id here; when nothing matches, no
            // proxy route is added.
            op = serviceManager.LoadQueueProxyOperations().FirstOrDefault(o => o.Id == dbRecord.Id);
            if (op != null)
            {
                routeConfigurator.AddQueueProxyRoute(op.Id, op.RelativePath, op.ServiceObjId, op.ImplementationType, op.BaseUrl, op.ServiceName, op.ActionName, op.HttpMethod,
                    false, op.RequestContractJson, op.RunOnWorker, op.ResponsePlainText, op.Timeout);
            }
        }
        private void EnsureRouteDeleted(ServiceOperationRecord dbRecord)
        {
            var routeConfigurator = _dependencyResolver.Get<IVirtualRouteProviderConfigurator>();
            // Deletes by operation id alone, which is why it also clears the old route before a
            // modified operation is registered again.
            routeConfigurator.DeleteRoute( dbRecord.Id );
        }

        /// <summary>
        /// ensures scrpted operation route is set properly.
        /// </summary>
        /// <param name="dbRecord"></param>
        private static void EnsureValidRouteForScriptedOperations(ServiceOperationRecord dbRecord)
        {
            // The rules apply only to scripted operations that have an Operation fragment. E.g.
            // "orders/{id}" passes, while "/orders", "orders/", "a//b" and "orders?x=1" each
            // throw.
            if (dbRecord.Operation != null && dbRecord.Operation.IsScripted)
            {
                var route = dbRecord.Operation.RouteTemplate;
                if (string.IsNullOrWhiteSpace(route))
                    throw new PandoraException("Route is required");

                if (route.StartsWith("/"))
                    throw new PandoraException("Route cannot start with a slash");

                if (route.EndsWith("/"))
                    throw new PandoraException("Route cannot end with a slash");

                if (route.Contains("//"))
                    throw new PandoraException("Route cannot contain double slashes");

                if (route.Contains("?"))
                    throw new PandoraException("Route cannot contain query parameters");
            }
        }
    }
}
