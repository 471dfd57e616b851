/*
 * Declares the service contracts for the distribution server. A low-level endpoint service works
 * in the Core Service's own objects and responses. Higher-level services work in domain models:
 * one for assignment groups, one for computers and one for software packages. The group service
 * extends the store-neutral IAssignmentGroupService, and the device service joins device
 * activation with an OData query that reports failures as a result. The device and software
 * services describe parent relations the same way, by the IDs of the related objects, the parent's
 * ID and the parent's model type. A last interface reads software from the service store.
 */
using System.Collections.Generic;
using Microsoft.AspNet.OData.Query;
using Valnonex.UEMConsole.Common.EmpirumCoreService;
using Valnonex.UEMConsole.Common.Models.Enums;
using Valnonex.UEMConsole.Contracts.Models.Empirum;
using Valnonex.UEMConsole.Contracts.Models.Enums.Empirum;
using Valnonex.UEMConsole.Contracts.Models.OperationsResults;
using Valnonex.UEMConsole.Contracts.Services.Actions;
using Valnonex.UEMConsole.Contracts.Services.Base;
using Valnonex.UEMConsole.Domain.Models;
using Valnonex.UEMConsole.Domain.Models.Empirum;
using Valnonex.UEMConsole.Domain.Models.Empirum.AssignmentGroups;

namespace Valnonex.UEMConsole.Contracts.Services.Empirum
{
    /// <summary>
    /// The gateway to the distribution server's Core Service.
    /// </summary>
    public interface IEmpirumEndpointService
    {
        bool IsReachable { get; }

        /// <summary>
        /// The return type is nullable, so a caller must handle a null client ID.
        /// </summary>
        int? GetClientId(string name, string domain);

        /// <summary>
        /// actionProps holds named string settings for the action; the action is one of the two
        /// EmpirumActionType values, whose Description is the name sent.
        /// </summary>
        CoreResponse PerformAction(IEnumerable<CoreObject> objects, EmpirumActionType empirumActionType, Dictionary<string, string> actionProps);

        CoreFilterResponse GetObject(CoreObjectFilter[] filters);

        CoreResponse CreateObject(CoreObject obj);

        CoreResponse UpdateObject(CoreObject obj);

        /// <summary>
        /// Takes the object type along with the ID; the type's Description is the type name sent,
        /// and GROUP and Group are one value.
        /// </summary>
        CoreFilterResponse DeleteObject(string objId, EmpirumObjectType objType);

        /// <summary>
        /// One type covers all IDs in the batch, so a mixed set of groups and computers needs one
        /// call per type.
        /// </summary>
        CoreFilterResponse DeleteObjects(IEnumerable<string> objIds, EmpirumObjectType objType);

        CoreResponse AssignObjectsToTarget(CoreObject targetObject, IEnumerable<CoreObject> requestObject);

        CoreResponse UnassignObjectsFromTarget(CoreObject targetObject, IEnumerable<CoreObject> requestObject);

        /// <summary>
        /// objectId is an object rather than a string, unlike the other ID parameters here.
        /// </summary>
        DistributionOptionResponse SetDistributionOptions(object objectId, DistributionOption distributionOption);
    }

    /// <summary>
    /// Assignment groups on the distribution server.
    /// </summary>
    public interface IEmpirumAssignmentGroupService : IAssignmentGroupService
    {
        /// <summary>
        /// Unlike the inherited Get(string), this overload filters with typed OData query options.
        /// </summary>
        IEnumerable<UEMAssignmentGroupDomain> Get(ODataQueryOptions<UEMAssignmentGroupDomain> queryOptions);

        void Delete(IEnumerable<string> ids);

        /// <summary>
        /// Answers with a result, unlike Activate and Deactivate below, which return void, so the
        /// caller reads the outcome from its status.
        /// </summary>
        BaseOperationResult SetDistributionCommand(UEMAssignmentGroupDomain uemAssignmentGroupDomain);

        void Activate(UEMAssignmentGroupDomain group);

        void Deactivate(UEMAssignmentGroupDomain group);
    }

    /// <summary>
    /// Computers on the distribution server.
    /// </summary>
    public interface IEmpirumDeviceService : IEmpirumDeviceActionService, IODataBaseServiceUnwarranted<EmpirumDeviceDomain>
    {
        /// <summary>
        /// parentType says what kind of object idParent refers to; the insert and delete relation
        /// methods below take the same pair.
        /// </summary>
        BaseOperationResult<IEnumerable<EmpirumDeviceDomain>> GetByParent(string idParent, ModelType parentType);

        BaseOperationResult InsertRelationToParent(IEnumerable<string> relationIds, string idParent, ModelType parentType);

        BaseOperationResult DeleteRelationFromParent(IEnumerable<string> relationIds, string idParent, ModelType parentType);

        BaseOperationResult<EmpirumDeviceDomain> Insert(string name, string domain, string macAddress, bool isDomain);

        BaseOperationResult<EmpirumDeviceDomain> GetByName(string name);

        BaseOperationResult<IEnumerable<EmpirumDeviceDomain>> GetAll();

        /// <summary>
        /// The inherited Get(ODataQueryOptions) returns a list result, while this Get(string)
        /// returns one device; the two overloads differ by parameter type.
        /// </summary>
        BaseOperationResult<EmpirumDeviceDomain> Get(string id);

        BaseOperationResult Delete(string id);
    }

    /// <summary>
    /// Software packages on the distribution server.
    /// </summary>
    public interface IEmpirumSoftwareService
    {
        IEnumerable<UEMSoftwareDomain> GetAll();

        UEMSoftwareDomain Get(string id);

        IEnumerable<UEMSoftwareDomain> Get(ODataQueryOptions<UEMSoftwareDomain> queryOptions);

        BaseOperationResult<IEnumerable<UEMSoftwareDomain>> GetByParent(string idParent, ModelType parentType);

        BaseOperationResult InsertRelationToParent(IEnumerable<string> relationIds, string idParent, ModelType parentType);

        BaseOperationResult DeleteRelationFromParent(IEnumerable<string> relationIds, string idParent, ModelType parentType);

        /// <summary>
        /// Takes one DistributionOptionsDomain for all the given packages, and the parent's ID as
        /// an object; it returns nothing.
        /// </summary>
        void SetDistributionCommand(object idParent, IEnumerable<UEMSoftwareDomain> softwarePackages, DistributionOptionsDomain options);
    }

    /// <summary>
    /// Software (service articles) in the service store.
    /// </summary>
    public interface IServiceStoreSoftwareService
    {
        IEnumerable<UEMSoftwareDomain> GetAll();

        /// <summary>
        /// Filters by a text where expression, unlike the OData options that the
        /// distribution-server services take.
        /// </summary>
        IEnumerable<UEMSoftwareDomain> GetByWhereExpression(string whereExpression);

        IEnumerable<UEMSoftwareDomain> Get(IEnumerable<string> ids);

        IEnumerable<UEMSoftwareDomain> GetByGroupId(object groupId);
    }
}
