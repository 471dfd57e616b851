/*
 * Manages assignment groups as "Group" objects on a remote endpoint service. All of them sit under
 * one parent group named "UEM Console", which itself sits under a fixed parent id. Every lookup,
 * insert and update first reads the UEMConsoleGroup property, which finds that parent group or
 * creates it, so callers need no setup step. Requests go out as CoreObject or CoreObjectFilter
 * values through the endpoint service, and the CoreObjects that come back become domain objects in
 * ConvertToAssignmentGroup. Activation, deactivation and distribution options go to the same
 * service by the group's EmpirumId.
 */
using AutoMapper;
using Valnonex.Hosting.Contracts;
using Valnonex.UEMConsole.BizLogic.Add;
using Valnonex.UEMConsole.Common.EmpirumCoreService;
using Valnonex.UEMConsole.Common.Managers;
using Valnonex.UEMConsole.Common.Models.Enums;
using Valnonex.UEMConsole.Common.Services;
using Valnonex.UEMConsole.Contracts.Models;
using Valnonex.UEMConsole.Contracts.Models.Empirum;
using Valnonex.UEMConsole.Contracts.Models.Enums.Empirum;
using Valnonex.UEMConsole.Contracts.Models.OperationsResults;
using Valnonex.UEMConsole.Contracts.Services;
using Valnonex.UEMConsole.Contracts.Services.Actions;
using Valnonex.UEMConsole.Contracts.Services.Empirum;
using Valnonex.UEMConsole.Domain.Models;
using Valnonex.UEMConsole.Domain.Models.Empirum;
using Valnonex.UEMConsole.Domain.Models.Empirum.AssignmentGroups;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNet.OData.Query;


namespace Valnonex.UEMConsole.BizLogic.Services.Empirum
{
    public class EmpirumAssignmentGroupService : IEmpirumAssignmentGroupService
    {
        #region Fields

        /// <summary>
        /// Endpoint client taken from the resolver once in the constructor; every server call in
        /// this class goes through it.
        /// </summary>
        private IEmpirumEndpointService _empirumEndpointService;
        #endregion

        #region Properties

        private UEMAssignmentGroupDomain _uemConsoleGroup;
        /// <summary>
        /// Each read runs a fresh lookup of the parent group and creates it when none is found. The
        /// backing field only stores the last answer and is never read back, so each public method
        /// that uses this property costs at least one extra server query.
        /// </summary>
        private UEMAssignmentGroupDomain UEMConsoleGroup
        {
            get
            {
                _uemConsoleGroup = GetParentAssignmentGroup();
                if (_uemConsoleGroup == null)
                    _uemConsoleGroup = CreateParentAssignmentGroup();

                return _uemConsoleGroup;
            }
        }

        #endregion
        #region Constructor
        public EmpirumAssignmentGroupService(IDependencyResolver resolver)
        {
            // Runs on every construction, before SetDistributionCommand uses AutoMapperConfig.Map.
            AutoMapperConfig.Init();
            _empirumEndpointService = resolver.Get<IEmpirumEndpointService>(); ;


        }

        #endregion

        #region Public Methods
        public void Delete(string id)
        {
            // Removal goes straight to the endpoint by id, with no check that the group lies under
            // the parent group.
            _empirumEndpointService.DeleteObject(id, EmpirumObjectType.Group);
        }

        public UEMAssignmentGroupDomain Get(string id)
        {
            // The filter also carries the parent group's id as ParentObjectId, so the server is
            // asked only for children of that group.
            CoreObjectFilter filter = new CoreObjectFilter()
            {
                ObjectId = id,
                ObjectType = "Group",
                ParentObjectId = UEMConsoleGroup.EmpirumId.ToString()
            };
            return Get(filter);

        }


        public UEMAssignmentGroupDomain GetByName(string name)
        {
            // Same scoped lookup as Get(id), matched by Name instead of ObjectId.
            CoreObjectFilter filter = new CoreObjectFilter()
            {
                Name = name,
                ObjectType = "Group",
                ParentObjectId = UEMConsoleGroup.EmpirumId.ToString()
            };
            return Get(filter);

        }

        private UEMAssignmentGroupDomain Get(CoreObjectFilter filter)
        {
            // One filter is sent, so at most one response entry is expected: SingleOrDefault
            // returns null on none and throws InvalidOperationException if there are several.
            CoreFilterResponse filterResult = _empirumEndpointService.GetObject(new[] { filter });

            CoreObjectFilter resultedObject = filterResult.ResponseObjects.SingleOrDefault();
            if (resultedObject == null)
                return null;
            // Null when nothing matched; throws if more than one group satisfies the filter, e.g.
            // two groups with the same name.
            return ConvertToAssignmentGroup(resultedObject.FilteredObjects).SingleOrDefault();
        }

        public IEnumerable<UEMAssignmentGroupDomain> GetAll()
        {
            // EmpirumId.Value throws if the parent group has no id.
            return GetAssignmentGroups(UEMConsoleGroup.EmpirumId.Value);
        }

        public IEnumerable<UEMAssignmentGroupDomain> Get(ODataQueryOptions<UEMAssignmentGroupDomain> queryOptions)
        {
            var items = GetAll();
            // All groups are fetched first and the OData options are then applied in memory to
            // that list, so the server query does not shrink with $filter or $top.
            return ODataService.Filter(items.AsQueryable(), queryOptions);
        }

        private IEnumerable<UEMAssignmentGroupDomain> GetAssignmentGroups(Guid parentId)
        {
            CoreObjectFilter filter = new CoreObjectFilter()
            {

                ObjectType = "Group",
                ParentObjectId = parentId.ToString()
            };
            CoreFilterResponse filterResult = _empirumEndpointService.GetObject(new[] { filter });

            // Single, unlike the lookups above, throws when the server returns no response entry.
            CoreObjectFilter resultedObject = filterResult.ResponseObjects.Single();

            // Returns a lazy sequence; ids are parsed only when the caller enumerates it.
            return ConvertToAssignmentGroup(resultedObject.FilteredObjects);
        }

        private UEMAssignmentGroupDomain GetParentAssignmentGroup()
        {
            // Fixed id of the server-side group under which the UEM Console group lives;
            // CreateParentAssignmentGroup uses the same value.
            string parentId = "1FDA1276-722E-4317-A42B-000000000020";

            CoreObjectFilter filter = new CoreObjectFilter()
            {
                ObjectType = "Group",
                Name = "UEM Console",
                ParentObjectId = parentId
            };

            CoreFilterResponse filterResult = _empirumEndpointService.GetObject(new[] { filter });
            CoreObjectFilter resultedObject = filterResult.ResponseObjects.Single();
            // SingleOrDefault throws if two groups named "UEM Console" exist under that parent.
            CoreObject uemConsoleGroup = resultedObject.FilteredObjects.SingleOrDefault();
            if (uemConsoleGroup != null)
            {
                return ConvertToAssignmentGroup(resultedObject.FilteredObjects).SingleOrDefault();
            }
            return null;
        }

        private UEMAssignmentGroupDomain CreateParentAssignmentGroup()
        {
            // Uses the same name and fixed parent id that GetParentAssignmentGroup searches for,
            // so the next property read finds this group instead of creating another.
            UEMAssignmentGroupDomain newGroup = new UEMAssignmentGroupDomain()
            {
                Name = "UEM Console",
                Description = "",
                ParentId = new Guid("1FDA1276-722E-4317-A42B-000000000020")
            };

            return CreateNewGroup(newGroup);
        }

        public void Insert(UEMAssignmentGroupDomain item)
        {

            // Whatever ParentId the caller set is overwritten, so new groups always land under the
            // parent group; the created group returned by CreateNewGroup is discarded.
            item.ParentId = UEMConsoleGroup.EmpirumId;
            CreateNewGroup(item);
        }

        private UEMAssignmentGroupDomain CreateNewGroup(UEMAssignmentGroupDomain item)
        {
            // GroupType marks the object as an assignment group; Update sends the same two props,
            // so both places must stay in step.
            Dictionary<string, string> customProps = new Dictionary<string, string> { { "Description", item.Description }, { "GroupType", "AssignmentGroup" } };
            CoreObject newGroup = new CoreObject()
            {
                ObjectType = "Group",
                Name = item.Name,
                ParentObjectId = item.ParentId.ToString(),
                CustomProps = customProps
            };
            CoreResponse result = _empirumEndpointService.CreateObject(newGroup);
            // On failure the code checks whether a same-named sibling exists and, if so, throws a
            // translated duplicate-name error. With any other cause, execution falls through to
            // the conversion below on whatever ResponseObjects came back.
            if (result.FailedObjects.Length > 0)
            {
                UEMAssignmentGroupDomain existingGroup = Get(new CoreObjectFilter() { Name = item.Name, ObjectType = "Group", ParentObjectId = item.ParentId.ToString() });
                if (existingGroup != null)
                    throw new Valnonex.Common.PandoraException(TranslationManager.GetTranslation(TranslationKey.GroupWithThisName));
            }

            // Single throws unless the response holds exactly one object.
            return ConvertToAssignmentGroup(result.ResponseObjects).Single();
        }

        private IEnumerable<UEMAssignmentGroupDomain> ConvertToAssignmentGroup(CoreObject[] objects)
        {
            // ObjectID is left as Guid.Empty and the server id goes into EmpirumId. Guid.Parse
            // throws FormatException on a malformed ObjectId or ParentObjectId, and Description is
            // null when the server sent no such prop.
            var domainObject = objects.Select(obj => new UEMAssignmentGroupDomain()
            {
                ObjectID = Guid.Empty,
                EmpirumId = Guid.Parse(obj.ObjectId),
                Name = obj.Name,
                Description = obj.CustomProps.ContainsKey("Description") ? obj.CustomProps["Description"] : null,
                ParentId = Guid.Parse(obj.ParentObjectId)
            });
            return domainObject;
        }

        public void Update(UEMAssignmentGroupDomain item)
        {
            Dictionary<string, string> customProps = new Dictionary<string, string> { { "Description", item.Description }, { "GroupType", "AssignmentGroup" } };
            // As in Insert, the parent is forced to the UEM Console group, so an update also moves
            // a group there.
            item.ParentId = UEMConsoleGroup.EmpirumId;

            CoreObject groupToUpdate = new CoreObject()
            {
                ObjectId = item.EmpirumId.Value.ToString(),
                ObjectType = "Group",
                Name = item.Name,
                ParentObjectId = item.ParentId.ToString(),
                CustomProps = customProps
            };
            CoreResponse result = _empirumEndpointService.UpdateObject(groupToUpdate);
            // Unlike CreateNewGroup, any failure here raises a plain, untranslated
            // InvalidOperationException.
            if (result.FailedObjects.Length > 0)
                throw new InvalidOperationException("The group could not be updated.");
        }

        public void Insert(IEnumerable<UEMAssignmentGroupDomain> items)
        {
            throw new NotImplementedException();
        }

        public void Update(IEnumerable<UEMAssignmentGroupDomain> items)
        {
            throw new NotImplementedException();
        }

        public void Delete(IEnumerable<string> ids)
        {
            // Bulk delete is a single endpoint call for all ids.
            _empirumEndpointService.DeleteObjects(ids, EmpirumObjectType.Group);
        }

        #region Async Methods

        public Task InsertAsync(IEnumerable<UEMAssignmentGroupDomain> items)
        {
            throw new NotImplementedException();
        }

        public Task UpdateAsync(IEnumerable<UEMAssignmentGroupDomain> items)
        {
            throw new NotImplementedException();
        }

        public Task DeleteAsync(IEnumerable<string> ids)
        {
            // Runs the synchronous bulk Delete on a thread-pool task; exceptions surface through
            // the returned Task.
            return Task.Factory.StartNew(() =>
            {
                Delete(ids);
            });
        }

        public Task<IEnumerable<UEMAssignmentGroupDomain>> GetAllAsync()
        {
            throw new NotImplementedException();
        }

        public Task<UEMAssignmentGroupDomain> GetAsync(string id)
        {
            throw new NotImplementedException();
        }

        public Task InsertAsync(UEMAssignmentGroupDomain item)
        {
            throw new NotImplementedException();
        }

        public Task UpdateAsync(UEMAssignmentGroupDomain item)
        {
            throw new NotImplementedException();
        }

        public Task DeleteAsync(string id)
        {
            throw new NotImplementedException();
        }
        #endregion

        public BaseOperationResult SetDistributionCommand(UEMAssignmentGroupDomain uemAssignmentGroupDomain)
        {
            var distOptions = new Valnonex.UEMConsole.Common.EmpirumCoreService.DistributionOption();
            // Maps the group's DistributionOptions to the service's DistributionOption type using
            // the mappings set up by AutoMapperConfig.Init.
            distOptions = AutoMapperConfig.Map<DistributionOptionsDomain, Common.EmpirumCoreService.DistributionOption>(uemAssignmentGroupDomain.DistributionOptions);
            DistributionOptionResponse response = _empirumEndpointService.SetDistributionOptions(uemAssignmentGroupDomain.EmpirumId, distOptions);
            // Only Ok counts as success; Warning, Error, Exception and any other status all return
            // the same translated error result.
            switch (response.StatusCode)
            {
                case Common.EmpirumCoreService.ResponseStatusCode.Ok:
                    return BaseOperationResult.CreateSuccessResult(string.Empty);
                case Common.EmpirumCoreService.ResponseStatusCode.Warning:
                case Common.EmpirumCoreService.ResponseStatusCode.Error:
                case Common.EmpirumCoreService.ResponseStatusCode.Exception:
                default:
                    return BaseOperationResult.CreateErrorResult(TranslationManager.GetTranslation(TranslationKey.CannotActivateAssignmentGroup));
            }
        }


        private Dictionary<string, string> GetPropsForGroup(UEMAssignmentGroupDomain group)
        {
            // Builds the four props sent with Activate and Deactivate. Local holds the group's id
            // and the other three hold the ToString form of the matching UEMAssignmentGroupOptions
            // values. EmpirumId and UEMAssignmentGroupOptions must both be set or this throws.
            Dictionary<string, string> props = new Dictionary<string, string>()
            {
                { "Local", group.EmpirumId.Value.ToString() },
                { "OS", group.UEMAssignmentGroupOptions.OS.ToString() },
                { "PXE", group.UEMAssignmentGroupOptions.PXE.ToString() },
                { "Software", group.UEMAssignmentGroupOptions.Software.ToString() }
            };
            return props;
        }

        public void Activate(UEMAssignmentGroupDomain group)
        {
            // Sends just this one group, identified by id and type only.
            var toActivate = new List<CoreObject>
            {
                new CoreObject() {ObjectId = group.EmpirumId.Value.ToString(),ObjectType = "Group"}
            };
            var toActivateProps = GetPropsForGroup(group);
            _empirumEndpointService.PerformAction(toActivate, EmpirumActionType.Activate,toActivateProps);
        }

        public void Deactivate(UEMAssignmentGroupDomain group)
        {
            // Same request as Activate, differing only in the action type.
            var toActivate = new List<CoreObject>
            {
                new CoreObject() {ObjectId = group.EmpirumId.Value.ToString(),ObjectType = "Group"}
            };
            var toActivateProps = GetPropsForGroup(group);
            _empirumEndpointService.PerformAction(toActivate, EmpirumActionType.Deactivate,toActivateProps);
        }

        public IEnumerable<UEMAssignmentGroupDomain> Get(IEnumerable<string> ids)
        {
            throw new NotImplementedException();
        }

        public Task<IEnumerable<UEMAssignmentGroupDomain>> GetAsync(IEnumerable<string> ids)
        {
            throw new NotImplementedException();
        }
        #endregion
    }
}
