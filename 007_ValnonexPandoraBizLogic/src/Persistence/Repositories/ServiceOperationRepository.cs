/*
 * Reads web service operations from PLSLWebServiceOperation, fills in details from each
 * operation's service, and adds, updates and deletes operations through the generic record
 * repository. Every read goes through Find, which maps rows with ToOperation and keeps a per-call
 * service cache so each service is fetched at most once per query. Route templates are stored
 * without the service prefix: RouteTemplateOf strips the prefix before writing, and ToOperation
 * rebuilds RelativePath as prefix + "/" + template when reading. LoadOperation adds the service's
 * base URL and worker flag, which LoadQueueProxyOperation uses to decide which operations to
 * return.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Newtonsoft.Json;
using Valnonex.Pandora.Contracts;
using Valnonex.Pandora.Persistence.Contracts;
using Valnonex.Persistence.Contracts;
using Valnonex.Services.Description.Contracts;
using static Stubs.Data.ValueConvert;

namespace Valnonex.Pandora.Persistence
{
    public class ServiceOperationRepository : RepositoryBase, IServiceOperationRepository
    {
        private const string OperationTypeName = "PLSLWebServiceOperationType";
        private const string OperationClass = "PLSLWebServiceOperation";
        private const string Columns = "ID, [Expression-ObjectID], Name, Service, RouteTemplate, Type, Documentation, RequestContract, ResponseContract, " +
                                       "SupportedOperation, IsPublic, IsScripted, ReturnType, ProxyHttpMethod, ProxyRouteTemplate, ResponsePlainText, Timeout";

        private readonly IGenericRecordRepositoryProvider _recordRepositoryProvider;
        private readonly IServiceRepository _serviceRepository;

        public ServiceOperationRepository(IDbProvider dbProvider, IGenericRecordRepositoryProvider recordRepositoryProvider, IServiceRepository serviceRepository) : base(dbProvider)
        {
            _recordRepositoryProvider = recordRepositoryProvider;
            _serviceRepository = serviceRepository;
        }

        private IRecordRepository<ServiceOperationRecord> Records => _recordRepositoryProvider.GetRepository<ServiceOperationRecord>(OperationTypeName);

        /// <summary>
        /// The same value is matched against the ID column and the object ID column. Returns the
        /// first operation, or null.
        /// </summary>
        public OperationDescriptorEx Get(Guid id) => Find("ID = @id OR [Expression-ObjectID] = @id", ("@id", id)).FirstOrDefault();

        /// <summary>
        /// The expression is passed on as given, with no parameters.
        /// </summary>
        public OperationDescriptorEx[] GetOperations(string whereExpression) => Find(whereExpression);

        public OperationDescriptorEx[] GetOperations(Guid serviceId) => Find("Service = @service", ("@service", serviceId));

        /// <summary>
        /// A null where clause reads every operation.
        /// </summary>
        public IEnumerable<OperationDescriptorEx> LoadOperations() => Find((string)null);

        /// <summary>
        /// When the service is not found, BaseUrl becomes null and RunOnWorker false.
        /// RequestContractJson depends only on the operation's own contract.
        /// </summary>
        public void LoadOperation(OperationDescriptorEx operation)
        {
            ServiceInfoEx service = _serviceRepository.Get(operation.ServiceId);
            operation.BaseUrl = service?.BaseUrl;
            operation.RunOnWorker = service?.RunOnWorker ?? false;
            operation.RequestContractJson = operation.RequestContract == null ? null : JsonConvert.SerializeObject(operation.RequestContract);
        }

        public OperationDescriptorEx[] LoadQueueProxyOperation()
        {
            // A null IsScripted counts as unscripted. Each operation is completed by LoadOperation
            // and then kept only if it has a base URL or runs on a worker, so an operation whose
            // service has no BaseUrl and RunOnWorker false is dropped.
            OperationDescriptorEx[] operations = Find("IsScripted IS NULL OR IsScripted = 0");
            foreach (OperationDescriptorEx operation in operations) LoadOperation(operation);
            return operations.Where(o => !string.IsNullOrEmpty(o.BaseUrl) || o.RunOnWorker).ToArray();
        }

        public ServiceOperationRecord Add(OperationDescriptor operation, ServiceInfo service)
        {
            ServiceOperationRecord record = Records.GetNewRecord();
            record.Operation.Service = service.Id;
            // The template is stripped against the target service's prefix before Fill stores it.
            Fill(record.Operation, operation, RouteTemplateOf(service.Prefix, operation));
            // New operations start with their audience marked as not configured.
            record.Audience.Configured = false;
            Records.Add(record);
            return record;
        }

        public void Update(OperationDescriptor operation)
        {
            // Looks the record up by operation.Id. A missing record throws ArgumentException
            // carrying the action name.
            ServiceOperationRecord record = Records.Get(operation.Id) ?? throw new ArgumentException("Web service operation not found: " + operation.ActionName);
            // The prefix comes from the service the stored record already points to, and Fill does
            // not change that Service link.
            Fill(record.Operation, operation, RouteTemplateOf(_serviceRepository.Get(record.Operation.Service)?.Prefix, operation));
            Records.Modify(record);
        }

        /// <summary>
        /// Get's result carries the object ID, so an ID or an object ID both become the object ID
        /// here. When nothing matches, the given id is passed to Remove unchanged.
        /// </summary>
        public void Delete(Guid id) => Records.Remove(Get(id)?.Id ?? id);

        /// <summary>The operation's path without the service prefix (and the '/' after it), as the catalogue stores it.</summary>
        private static string RouteTemplateOf(string prefix, OperationDescriptor operation)
        {
            // RelativePath, which includes the prefix when it comes from ToOperation, is preferred
            // over RouteTemplate. If both are null the path is empty.
            string path = operation.RelativePath ?? operation.RouteTemplate ?? "";
            // The prefix match ignores case, and a path that does not start with the prefix is
            // stored unchanged. For example, prefix "api/orders" with path "api/orders/{id}" gives
            // "/{id}" after Substring and "{id}" after TrimStart, while "other/x" stays "other/x".
            if (string.IsNullOrEmpty(prefix) || !path.StartsWith(prefix, StringComparison.OrdinalIgnoreCase)) return path;
            return path.Substring(prefix.Length).TrimStart('/');
        }

        /// <summary>
        /// Contracts are written as JSON, or null when absent. A null Documentation becomes an
        /// empty string, and SupportedOperation is stored as a byte.
        /// </summary>
        private static void Fill(ServiceOperationFragment fragment, OperationDescriptor operation, string routeTemplate)
        {
            fragment.Name = operation.ActionName;
            fragment.RouteTemplate = routeTemplate;
            fragment.RequestContract = operation.RequestContract == null ? null : JsonConvert.SerializeObject(operation.RequestContract);
            fragment.ResponseContract = operation.ResponseContract == null ? null : JsonConvert.SerializeObject(operation.ResponseContract);
            fragment.SupportedOperation = (byte)operation.SupportedOperation;
            fragment.Adapter.SetValue("Type", operation.HttpMethod);
            fragment.Adapter.SetValue("Documentation", operation.Documentation ?? "");
            fragment.Adapter.SetValue("IsPublic", operation.IsPublic);
        }

        private OperationDescriptorEx[] Find(string where, params (string Name, object Value)[] parameters)
        {
            // Null results are cached as well, so a missing service is also requested only once
            // per query.
            var services = new Dictionary<Guid, ServiceInfoEx>();
            return DbProvider.GetUnsecureData(OperationClass, Columns, where, r => ToOperation(r, services), parameters);
        }

        /// <summary>An operation row with its service's name, type, prefix (relative path), publishing state and time stamp.</summary>
        private OperationDescriptorEx ToOperation(DataRow row, Dictionary<Guid, ServiceInfoEx> services)
        {
            // Id takes the object ID column, not the ID column, and is the key that Update later
            // passes to Records.Get.
            var operation = new OperationDescriptorEx
            {
                Id = To<Guid>(row["Expression-ObjectID"]),
                ActionName = To<string>(row["Name"]),
                ServiceId = To<Guid>(row["Service"]),
                RouteTemplate = To<string>(row["RouteTemplate"]),
                HttpMethod = To<string>(row["Type"]),
                Documentation = To<string>(row["Documentation"]),
                RequestContract = Contract(row["RequestContract"]),
                ResponseContract = Contract(row["ResponseContract"]),
                SupportedOperation = (OperationType)To<byte>(row["SupportedOperation"]),
                IsPublic = To<bool>(row["IsPublic"]),
                IsScripted = To<bool>(row["IsScripted"]),
                ReturnType = To<string>(row["ReturnType"]),
                ResponsePlainText = To<bool>(row["ResponsePlainText"]),
                Timeout = To<int?>(row["Timeout"])
            };
            // Looks in the cache first and stores whatever the service repository returns,
            // including null.
            if (!services.TryGetValue(operation.ServiceId, out ServiceInfoEx service))
                services[operation.ServiceId] = service = _serviceRepository.Get(operation.ServiceId);
            if (service != null)
            {
                operation.ServiceName = service.Name;
                operation.ServiceObjId = service.ObjectId;
                operation.ServiceRoutePrefix = service.Prefix;
                operation.ImplementationType = service.ImplementationType;
                operation.IsPublished = service.IsPublished;
                operation.TimeStamp = service.TimeStamp;
                // For example, prefix "api/orders" with template "{id}" gives "api/orders/{id}".
                // An empty template gives the prefix alone.
                operation.RelativePath = string.IsNullOrEmpty(operation.RouteTemplate) ? service.Prefix : service.Prefix + "/" + operation.RouteTemplate;
            }

            return operation;
        }

        /// <summary>
        /// Empty text, DBNull and other non-string values give null. Any other text is
        /// deserialized, and invalid JSON throws.
        /// </summary>
        private static ContractInfo Contract(object value) =>
            value is string json && json.Length > 0 ? JsonConvert.DeserializeObject<ContractInfo>(json) : null;
    }
}
