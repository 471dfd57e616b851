/*
 * Reads software objects from a remote endpoint service and assigns them to, or removes them from,
 * parent groups. Queries build a CoreObjectFilter with ObjectType "Software" and the custom prop
 * GroupType=Software, pass it to the endpoint service resolved in the constructor, and
 * ConvertToSoftware maps the returned CoreObjects to UEMSoftwareDomain. Relation changes turn the
 * given ids into CoreObjects and send them with a parent object built by EmpirumHelper, and the
 * GetResult overloads turn the response status into an operation result. SetDistributionCommand
 * instead opens its own session from stored settings, writes distribution commands for each
 * matching package, saves, and disposes the session.
 */
using AutoMapper;
using Valnonex.Hosting.Contracts;
using Valnonex.SDK.Composition;
using Valnonex.SDK.Contracts;
using Valnonex.SDK.Contracts.Models;
using Valnonex.UEMConsole.Common;
using Valnonex.UEMConsole.Common.Add;
using Valnonex.UEMConsole.Common.EmpirumCoreService;
using Valnonex.UEMConsole.Common.Managers;
using Valnonex.UEMConsole.Common.Models.Enums;
using Valnonex.UEMConsole.Common.Services;
using Valnonex.UEMConsole.Contracts.Models.OperationsResults;
using Valnonex.UEMConsole.Contracts.Services.Empirum;
using Valnonex.UEMConsole.Domain.Models;
using Valnonex.UEMConsole.Domain.Models.Empirum.AssignmentGroups;
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using System.Net.Http;
using Microsoft.AspNet.OData.Query;
using Valnonex.UEMConsole.BizLogic.Add;
using Valnonex.UEMConsole.BizLogic.Helpers;

namespace Valnonex.UEMConsole.BizLogic.Services.Empirum
{
    public class EmpirumSoftwareService : IEmpirumSoftwareService
    {
        /// <summary>
        /// Set once in the constructor and shared by every query and relation call;
        /// SetDistributionCommand does not use it and talks to its own session instead.
        /// </summary>
        private IEmpirumEndpointService _empirumEndpointService;

        /// <summary>
        /// Runs once, before the first instance or static member is used, so the mapping
        /// configuration exists before AutoMapperConfig.Map is called in SetDistributionCommand.
        /// </summary>
        static EmpirumSoftwareService()
        {
            AutoMapperConfig.Init();
        }

        public EmpirumSoftwareService(IDependencyResolver resolver)
        {
            _empirumEndpointService = resolver.Get<IEmpirumEndpointService>();
        }

        public void Delete(IEnumerable<string> id)
        {
            throw new NotImplementedException();
        }

        public void Delete(string id)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Select is deferred, so the mapping reruns each time the result is enumerated, and a
        /// malformed ObjectId makes Guid.Parse throw at that point rather than here. ID is always
        /// Guid.Empty; the remote identity lives in EmpirumObjectId. Description and InstallReady
        /// stay null when their key is absent.
        /// </summary>
        private IEnumerable<UEMSoftwareDomain> ConvertToSoftware(CoreObject[] objects)
        {
            return objects.Select(
                obj => new UEMSoftwareDomain
                {
                    ID = Guid.Empty,
                    Name = obj.Name,
                    EmpirumObjectId = Guid.Parse(obj.ObjectId),
                    Description = obj.CustomProps.ContainsKey("Description") ? obj.CustomProps["Description"] : null,
                    InstallReady = obj.CustomProps.ContainsKey("InstallReady") ? (bool?)FormatHelper.StringToBoolean(obj.CustomProps["InstallReady"]) : null
                });
        }

        /// <summary>
        /// Loads the full list and scans it. Guid.Parse runs inside the predicate once per element,
        /// so an empty list returns null without parsing, while a malformed id throws
        /// FormatException on the first element. Two matches make SingleOrDefault throw.
        /// </summary>
        public UEMSoftwareDomain Get(string id)
        {
            return this.GetAll().SingleOrDefault(x => x.EmpirumObjectId == Guid.Parse(id.ToString()));
        }

        public IEnumerable<UEMSoftwareDomain> GetAll()
        {
            var groupTypeCustomProp = new Dictionary<string, string>()
            {
                { "GroupType", "Software" }
            };

            var coreObjectFilter = new CoreObjectFilter()
            {
                ObjectType = "Software",
                CustomProps = groupTypeCustomProp
            };

            var response = _empirumEndpointService.GetObject(new[] { coreObjectFilter });

            // Exactly one result set is expected for the single filter sent; zero or several throw
            // InvalidOperationException. The response status is not checked here, unlike in
            // GetByEmpirumAssignmentGroup.
            var responseObjects = response.ResponseObjects.Single();

            return this.ConvertToSoftware(responseObjects.FilteredObjects);
        }

        public void Insert(IEnumerable<UEMSoftwareDomain> item)
        {
            throw new NotImplementedException();
        }

        public void Insert(UEMSoftwareDomain item)
        {
            throw new NotImplementedException();
        }

        public void Update(IEnumerable<UEMSoftwareDomain> item)
        {
            throw new NotImplementedException();
        }

        public void Update(UEMSoftwareDomain item)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Uses the same filter as GetAll plus ParentObjectId, so only software under that parent
        /// comes back. The response goes through the CoreFilterResponse overload of GetResult.
        /// </summary>
        private BaseOperationResult<IEnumerable<UEMSoftwareDomain>> GetByEmpirumAssignmentGroup(string idParent)
        {
            var groupTypeCustomProp = new Dictionary<string, string>()
            {
                { "GroupType", "Software" }
            };

            CoreObjectFilter coreObjectFilter = new CoreObjectFilter
            {
                ObjectType = "Software",
                ParentObjectId = idParent.ToString(),
                CustomProps = groupTypeCustomProp
            };

            var response = _empirumEndpointService.GetObject(new[] { coreObjectFilter });
            return GetResult(response);
        }

        /// <summary>
        /// Only Success yields a success result. EndpointError, MasterError, GeneralError and any
        /// unlisted status all leave the switch and fall through to the shared translated error
        /// result.
        /// </summary>
        private BaseOperationResult GetResult(CoreResponse operationResult)
        {
            switch (operationResult.StatusCode)
            {
                case ResponseStatusCode.Success:
                    return BaseOperationResult.CreateSuccessResult(string.Empty);
                case ResponseStatusCode.EndpointError:
                    break;
                case ResponseStatusCode.MasterError:
                    break;
                case ResponseStatusCode.GeneralError:
                    break;
            }

            return BaseOperationResult.CreateErrorResult(TranslationManager.GetTranslation(TranslationKey.MessageErrorRelationInsert));
        }

        private BaseOperationResult<IEnumerable<UEMSoftwareDomain>> GetResult(CoreFilterResponse response)
        {
            switch (response.StatusCode)
            {
                case ResponseStatusCode.Success:
                    // A successful response with no result set gives SuccessNullOperationResult
                    // rather than an error; more than one result set throws.
                    var result = response.ResponseObjects.SingleOrDefault();

                    if (result == null)
                        return new SuccessNullOperationResult<IEnumerable<UEMSoftwareDomain>>();

                    var collection = this.ConvertToSoftware(result.FilteredObjects);

                    return new SuccessOperationResult<IEnumerable<UEMSoftwareDomain>>(collection);
                case ResponseStatusCode.EndpointError:
                    break;
                case ResponseStatusCode.MasterError:
                    break;
                case ResponseStatusCode.GeneralError:
                    break;
            }

            return BaseOperationResult<IEnumerable<UEMSoftwareDomain>>.CreateErrorResult(TranslationManager.GetTranslation(TranslationKey.MessageErrorRelationInsert));
        }

        public BaseOperationResult InsertRelationToParent(IEnumerable<string> relationIds, string idParent, ModelType parentType)
        {
            // Count() enumerates the ids once here, and the Select below enumerates them again
            // later. A null or empty input returns a warning without contacting the endpoint.
            if (relationIds == null || relationIds.Count() == 0)
                return BaseOperationResult.CreateWarningResult(TranslationManager.GetTranslation(TranslationKey.NothingEntityWasChanged));

            // One dictionary instance is shared by every CoreObject built below.
            var props = new Dictionary<string, string>();
            props.Add("GroupType", "Software");

            // Deferred: the CoreObjects are created only when the endpoint service enumerates the
            // sequence.
            var softwareCoreObjects = relationIds.Select(x => new CoreObject()
            {
                ObjectId = x.ToString(),
                ObjectType = "Software",
                CustomProps = props
            });

            var parentObject = EmpirumHelper.GetParentObject(idParent, parentType);
            
            var result =_empirumEndpointService.AssignObjectsToTarget(parentObject, softwareCoreObjects);

            return this.GetResult(result);
        }

        public BaseOperationResult DeleteRelationFromParent(IEnumerable<string> relationIds, string idParent, ModelType parentType)
        {
            if (relationIds == null || relationIds.Count() == 0)
                return BaseOperationResult.CreateWarningResult(TranslationManager.GetTranslation(TranslationKey.NothingEntityWasChanged));

            var props = new Dictionary<string, string>();
            props.Add("GroupType", "Software");

            var softwareCoreObjects = relationIds.Select(x => new CoreObject()
            {
                ObjectId = x.ToString(),
                ObjectType = "Software",
                CustomProps = props
            });

            var parentObject = EmpirumHelper.GetParentObject(idParent, parentType);

            // The guard and object shape match InsertRelationToParent; only this endpoint call
            // differs.
            var result = _empirumEndpointService.UnassignObjectsFromTarget(parentObject, softwareCoreObjects);

            return this.GetResult(result);
        }

        public IEnumerable<UEMSoftwareDomain> Get(ODataQueryOptions<UEMSoftwareDomain> queryOptions)
        {
            // Every software object is fetched first, and ODataService then applies the query in
            // memory over AsQueryable, so the cost grows with the full list.
            var list = this.GetAll();
            return ODataService.Filter(list.AsQueryable(), queryOptions);
        }

        public void SetDistributionCommand(object idParent, IEnumerable<UEMSoftwareDomain> softwarePackages, DistributionOptionsDomain options)
        {
            // A null or empty package list returns before any session is opened.
            if (softwarePackages == null || softwarePackages.Count() == 0)
                return;

            // Connection values come from the stored settings. Port.Value throws
            // InvalidOperationException when Port has no value, and the protocol string is
            // normalised by MapProtocol.
            var session = SessionProvider.CreateSession(ServiceStore.ServiceStoreUEMSettingsProvider.UEMSettings.EmpirumSettings.IP,
                    ServiceStore.ServiceStoreUEMSettingsProvider.UEMSettings.EmpirumSettings.Port.Value,
                    ServiceStore.ServiceStoreUEMSettingsProvider.UEMSettings.EmpirumSettings.UserName,
                    ServiceStore.ServiceStoreUEMSettingsProvider.UEMSettings.EmpirumSettings.UserPassword,
                    false,
                    MapProtocol(ServiceStore.ServiceStoreUEMSettingsProvider.UEMSettings.EmpirumSettings.Protocol),
                    false);
            try
            {
                // Single throws if no group, or more than one, has an Id equal to idParent's
                // string form.
                var group = session.Groups.Single(x => x.Id == idParent.ToString());
                var softwaresIds = softwarePackages.Select(x => x.EmpirumObjectId);
                // Keeps the packages whose Id equals the string form of any requested
                // EmpirumObjectId. Guid.ToString gives the lowercase hyphenated form, and string
                // == is case-sensitive, so a match needs the package Id in that same form.
                var packages = session.Packages.Where(package => softwaresIds.Any(x => x.ToString() == package.Id));

                DistributionOptions distributionOptions = new DistributionOptions();
                // Copies the caller's options onto the session's DistributionOptions type through
                // the mapping set up by the static constructor.
                AutoMapperConfig.Map(options, distributionOptions);

                foreach (var package in packages)
                {
                    session.SetDistributionCommands(group, package, distributionOptions);
                }

                // Save runs only after every command is written. If any earlier step throws, Save
                // is skipped, but the finally block still disposes the session.
                session.Save();

            }
            finally
            {
                session?.Dispose();
            }
        }

        /// <summary>
        /// The input is trimmed and lowercased first, so " HTTPS " maps to "http" and "net.tcp"
        /// maps to "tcp", while any other value also maps to "http". A null protocol throws before
        /// the switch is reached.
        /// </summary>
        private static string MapProtocol(string protocol)
        {
            string value = null;
            switch (protocol.Trim().ToLower())
            {
                case "http":
                case "https":
                    value = "http";
                    break;
                case "net.tcp":
                    value = "tcp";
                    break;
                default:
                    value = "http";
                    break;
            }

            return value;
        }

        public BaseOperationResult<IEnumerable<UEMSoftwareDomain>> GetByParent(string idParent, ModelType parentType)
        {
            // Only assignment-group parents are handled; every other ModelType throws a plain
            // Exception rather than returning an error result.
            switch (parentType)
            {
                case ModelType.EmpirumAssignmentGroup:
                    return this.GetByEmpirumAssignmentGroup(idParent);
                default:
                    throw new Exception($"It doesn't recognize parent for this relation.");
            }
        }

        public IEnumerable<UEMSoftwareDomain> Get(IEnumerable<string> ids)
        {
            throw new NotImplementedException();
        }
    }
}
