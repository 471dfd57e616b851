/*
 * Declares the service store contracts for devices, module settings and assignment groups. Devices
 * can be read by ID, by a list of IDs, all at once, by a text where expression, through OData
 * (GetMerged), or a page at a time with the total count. The group service adds bulk reads and the
 * assigning, unassigning and loading of devices and software to the store-neutral
 * IAssignmentGroupService.
 */
using System.Collections.Generic;
using Microsoft.AspNet.OData.Query;
using Valnonex.Persistence.Contracts;
using Valnonex.UEMConsole.Contracts.Services.Base;
using Valnonex.UEMConsole.Domain.Models;

namespace Valnonex.UEMConsole.Contracts.Services.ServiceStore
{
    /// <summary>
    /// Devices (computers) in the service store.
    /// </summary>
    public interface IServiceStoreDeviceService
    {
        UEMDeviceDomain Get(string id);

        IEnumerable<UEMDeviceDomain> Get(IEnumerable<string> ids);

        IEnumerable<UEMDeviceDomain> GetAll();

        IEnumerable<UEMDeviceDomain> GetByWhereExpression(string whereExpression);

        IEnumerable<UEMDeviceDomain> GetMerged(ODataQueryOptions queryOptions);

        /// <summary>
        /// Returns one page of items plus Total, the size of the whole matching set, so a caller
        /// can page without a separate count.
        /// </summary>
        QueryOptionsResponse<UEMDeviceDomain> Get(QueryOptions queryOptions);
    }

    public interface IServiceStoreUEMSettingsService
    {
        /// <summary>
        /// The settings are read as one object, with no ID.
        /// </summary>
        UEMSettingsDomain Get();

        void Update(UEMSettingsDomain item);
    }

    /// <summary>
    /// Assignment groups in the service store.
    /// </summary>
    public interface IServiceStoreAssignmentGroupService : IAssignmentGroupService
    {
        IEnumerable<UEMAssignmentGroupDomain> Get(IEnumerable<string> ids);

        IEnumerable<UEMAssignmentGroupDomain> GetByWhereExpression(string whereExpression = "");

        /// <summary>
        /// Each assign and unassign call takes the group and a batch of objects, so relations
        /// change for several devices or packages in one call.
        /// </summary>
        void AssignDevices(UEMAssignmentGroupDomain group, IEnumerable<UEMDeviceDomain> devices);

        void AssignSoftwares(UEMAssignmentGroupDomain group, IEnumerable<UEMSoftwareDomain> packages);

        void UnassignDevices(UEMAssignmentGroupDomain group, IEnumerable<UEMDeviceDomain> devices);

        void UnassignSoftwares(UEMAssignmentGroupDomain group, IEnumerable<UEMSoftwareDomain> devices);

        void LoadDevices(UEMAssignmentGroupDomain group);

        void CleanRelations(UEMAssignmentGroupDomain group);
    }
}
