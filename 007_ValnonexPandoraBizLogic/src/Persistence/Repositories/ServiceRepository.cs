/*
 * Stores web API service definitions, reading through direct queries on the service class and
 * writing through a generic record repository for the service type. Every read goes through Find,
 * which gives each query its own server cache so that ToService loads each referenced web server
 * once and copies its name and base URL onto the service. Add and Update both copy the editable
 * fields with Fill. Add also sets ID and SourceType, which Update leaves as stored.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Valnonex.Pandora.Contracts;
using Valnonex.Pandora.Contracts.Help;
using Valnonex.Pandora.Persistence.Contracts;
using Valnonex.Persistence.Contracts;
using static Stubs.Data.ValueConvert;

namespace Valnonex.Pandora.Persistence
{
    public class ServiceRepository : RepositoryBase, IServiceRepository
    {
        private const string ServiceTypeName = "PLSLServiceTypeWebAPI";
        private const string ServiceClass = "PLSLServiceClassBase";
        /// <summary>
        /// ToService reads each of these columns by name, so a column it reads must stay in this
        /// list or reading the row fails.
        /// </summary>
        private const string Columns = "ID, [Expression-ObjectID], Name, ImplementationType, ImplementationAssembly, Documentation, RoutePrefix, WebServer, IsPublished, RunOnWorker, SourceType, TimeStamp";

        private readonly IGenericRecordRepositoryProvider _recordRepositoryProvider;
        private readonly IServerRepository _serverRepository;

        public ServiceRepository(IDbProvider dbProvider, IGenericRecordRepositoryProvider recordRepositoryProvider, IServerRepository serverRepository) : base(dbProvider)
        {
            _recordRepositoryProvider = recordRepositoryProvider;
            _serverRepository = serverRepository;
        }

        /// <summary>
        /// Requested from the provider on every access rather than kept in a field.
        /// </summary>
        private IRecordRepository<ServiceRecord> Records => _recordRepositoryProvider.GetRepository<ServiceRecord>(ServiceTypeName);

        /// <summary>
        /// Matches either the service ID or its object ID, so callers may pass either one; returns
        /// null when nothing matches.
        /// </summary>
        public ServiceInfoEx Get(Guid serviceId) => Find("ID = @id OR [Expression-ObjectID] = @id", ("@id", serviceId)).FirstOrDefault();

        /// <summary>
        /// ISNULL turns a NULL WebServer into Guid.Empty, so passing Guid.Empty as webServerId
        /// finds services bound to no server. Returns Guid.Empty when no service matches.
        /// </summary>
        public Guid GetServiceId(Guid webServerId, string serviceName) =>
            Find("Name = @name AND ISNULL(WebServer, @empty) = @server", ("@name", serviceName), ("@empty", Guid.Empty), ("@server", webServerId))
                .Select(s => s.Id).FirstOrDefault();

        /// <summary>
        /// The expression is passed on unchanged and without parameters.
        /// </summary>
        public ServiceInfoEx[] GetServices(string whereExpression) => Find(whereExpression);

        /// <summary>
        /// Reads columns by position, r[0] to r[2] in the order listed, and fills only those three
        /// fields. The strict "greater than" means passing the last seen timestamp returns only
        /// later changes.
        /// </summary>
        public IEnumerable<ServiceInfoEx> GetServicesWithUpdatedIsPublished(long timeStamp) =>
            DbProvider.GetUnsecureData(ServiceClass, "[Expression-ObjectID], IsPublished, TimeStamp", "TimeStamp > @ts",
                r => new ServiceInfoEx { ObjectId = To<Guid>(r[0]), IsPublished = To<bool>(r[1]), TimeStamp = To<long>(r[2]) }, ("@ts", timeStamp));

        public Guid Add(ServiceInfoEx service)
        {
            // A caller-supplied Id is kept, and a new one is generated only when it is empty; the
            // service object itself is changed, so the caller sees the new Id.
            if (service.Id == Guid.Empty) service.Id = Guid.NewGuid();
            ServiceRecord record = Records.GetNewRecord();
            record.Service.Adapter.SetValue("ID", service.Id);
            Fill(record.Service, service);
            // SourceType is written only on creation, because Fill, which Update also uses, does
            // not set it.
            record.Service.Adapter.SetValue("SourceType", service.SourceType);
            Records.Add(record);
            // Returns the record's Id, the key that Records.Get and Records.Remove take, as Update
            // and Delete use it with ObjectId.
            return record.Id;
        }

        public void Update(ServiceInfoEx service)
        {
            // Looks the record up by ObjectId, not Id, and throws ArgumentException when no record
            // exists.
            ServiceRecord record = Records.Get(service.ObjectId) ?? throw new ArgumentException("Web service not found: " + service.Name);
            Fill(record.Service, service);
            Records.Modify(record);
        }

        public void Delete(Guid objectId) => Records.Remove(objectId);

        /// <summary>
        /// A null Documentation is stored as an empty string. Guid.Empty for WebServer is stored as
        /// NULL, which is the reverse of the ISNULL mapping in GetServiceId.
        /// </summary>
        private static void Fill(ServiceFragment fragment, ServiceInfoEx service)
        {
            fragment.Name = service.Name;
            fragment.Adapter.SetValue("ImplementationType", service.ImplementationType);
            fragment.Adapter.SetValue("ImplementationAssembly", service.ImplementationAssembly);
            fragment.Adapter.SetValue("Documentation", service.Documentation ?? "");
            fragment.Adapter.SetValue("RoutePrefix", service.Prefix);
            fragment.Adapter.SetValue("WebServer", service.WebServer == Guid.Empty ? (Guid?)null : service.WebServer);
        }

        private ServiceInfoEx[] Find(string where, params (string Name, object Value)[] parameters)
        {
            // The cache is local to one Find call, so server data is not carried over between
            // queries.
            var servers = new Dictionary<Guid, ServerInfo>();
            return DbProvider.GetUnsecureData(ServiceClass, Columns, where, r => ToService(r, servers), parameters);
        }

        private ServiceInfoEx ToService(DataRow row, Dictionary<Guid, ServerInfo> servers)
        {
            var service = new ServiceInfoEx
            {
                Id = To<Guid>(row["ID"]),
                ObjectId = To<Guid>(row["Expression-ObjectID"]),
                Name = To<string>(row["Name"]),
                ImplementationType = To<string>(row["ImplementationType"]),
                ImplementationAssembly = To<string>(row["ImplementationAssembly"]),
                Documentation = To<string>(row["Documentation"]),
                Prefix = To<string>(row["RoutePrefix"]) ?? "",
                WebServer = To<Guid>(row["WebServer"]),
                IsPublished = To<bool>(row["IsPublished"]),
                RunOnWorker = To<bool>(row["RunOnWorker"]),
                SourceType = To<ServiceSourceType>(row["SourceType"]),
                TimeStamp = To<long>(row["TimeStamp"])
            };
            if (service.WebServer != Guid.Empty)
            {
                // A null result from GetServer is cached as well, so a missing server is queried
                // only once per Find; ServerName and BaseUrl then stay null.
                if (!servers.TryGetValue(service.WebServer, out ServerInfo server))
                    servers[service.WebServer] = server = _serverRepository.GetServer(service.WebServer);
                service.ServerName = server?.Name;
                service.BaseUrl = server?.BaseUrl;
            }

            return service;
        }
    }
}
