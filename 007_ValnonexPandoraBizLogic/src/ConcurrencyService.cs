/*
 * Tells clients tracking objects when an external process touches those objects, and reports
 * whether an object is held by such a process. Notify resolves a process service by name and asks
 * the tracking service for the clients whose object passes that process's check. It then fires one
 * notification per matching object. CheckByProcesses runs the other way: a data-layer lookup turns
 * the object id into a type id, and a static map turns that type id into a process name before the
 * process is asked. Only one process name is recognised, so any other name or type resolves to no
 * process.
 */
using System;
using Valnonex.Hosting.Contracts;
using Valnonex.Pandora.Contracts;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using talnerex.SPS.DataLayer;
using Valnonex.DataLayer.Persistence;
using talnerex.SPS.DataLayer.Schema.Internal;
using talnerex.SPS.DataLayer.Schema;

namespace Valnonex.Pandora.BizLogic
{
    public sealed class ConcurrencyService : IConcurrencyService
    {
        /// <summary>
        /// Several type ids map to the same process, and a type id missing here makes
        /// CheckByProcesses report no process. The constant used here is declared further down,
        /// which works because constants are fixed at compile time.
        /// </summary>
        private static readonly IDictionary<Guid, string> MapTypeToProcessName = new Dictionary<Guid, string>
        {
            [new Guid("f44c91cf-6ebd-4c44-8e55-98fdf89a87bc")] = ProcessNameDirectoryDomainServices,
            [new Guid("b3fcfe0a-5fd8-4882-afb4-e92e97c14312")] = ProcessNameDirectoryDomainServices,
            [new Guid("ccac642a-5cb9-4728-87db-1a604889ca64")] = ProcessNameDirectoryDomainServices,
        };

        private IConcurrencyTrackingService concurrencyTrackingService;
        private IDependencyResolver dependencyResolver;

        private const string ProcessNameDirectoryDomainServices = "DirectoryDomainServices";


        public ConcurrencyService(IConcurrencyTrackingService concurrencyTrackingService, IDependencyResolver dependencyResolver)
        {
            this.concurrencyTrackingService = concurrencyTrackingService;
            this.dependencyResolver = dependencyResolver;
        }

        public void Notify(string processName, JObject parameters, bool isEdited)
        {
            var process = GetProcessConcurrencyServiceByName(processName);
            // The filter runs once per tracked object: the object's type is looked up in the data
            // layer and the process decides. The keys of the matching client entries are the
            // object ids notified below.
            var objectIds = concurrencyTrackingService.GetClientsByFilter(objectId =>
            {
                var typeId = GetTypeIdByObjectId(objectId);
                return process.CheckByProcess(typeId, objectId, parameters);
            }).Select(client => client.Key);

            foreach (var objectId in objectIds)
            {
                // An edit reports that subscriptions exist under the process name. Otherwise the
                // object is reported as changed, with the process id and name as the participant.
                if (isEdited)
                    concurrencyTrackingService.FireNotifySubscriptionsExist(objectId, new[] { process.ProcessName });
                else
                    concurrencyTrackingService.FireNotifyObjectChanged(objectId, new ConcurrencyParticipantInfo(process.ProcessId, process.ProcessName));
            }
        }

        public bool CheckByProcesses(Guid objectId, out string[] processNames)
        {
            // Callers get an empty array, not null, whenever the result is false.
            processNames = Array.Empty<string>();
            var typeId = GetTypeIdByObjectId(objectId);
            var process = GetExternalProcessByType(typeId);
            if (process == null)
                return false;

            if (!process.CheckInProcess(typeId, objectId))
                return false;

            processNames = new[] { process.ProcessName };
            return true;
        }

        private static Guid GetTypeIdByObjectId(Guid objectId)
        {
            using (new BizLogicSecurityContext())
            {
                var typeClassId = SPSDataEngineSchemaReader.ClassGetIDFromName("SPSCommonClassBase");
                var commonTableObjectFragmentRequest = FragmentRequestBase.SimpleLoad(typeClassId, "TypeID", $"UsedInType = '{objectId}'");

                // An object with no row yields Guid.Empty, which is not in the map, so
                // CheckByProcesses returns false for it.
                return commonTableObjectFragmentRequest.Rows.Count == 0 ? Guid.Empty : (Guid)commonTableObjectFragmentRequest.Rows[0]["TypeID"];
            }
        }

        private IProcessConcurrencyService GetProcessConcurrencyServiceByName(string processName)
        {
            return processName switch
            {
                ProcessNameDirectoryDomainServices => dependencyResolver.Get<IDirectoryConcurrencyService>(),
                _ => null,
            };
        }

        private IProcessConcurrencyService GetExternalProcessByType(Guid typeId)
        {
            if (!MapTypeToProcessName.TryGetValue(typeId, out var name))
                return null;

            return GetProcessConcurrencyServiceByName(name);
        }
    }
}
