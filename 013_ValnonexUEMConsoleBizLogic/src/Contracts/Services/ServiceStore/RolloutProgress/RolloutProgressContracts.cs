using System;
using System.Collections.Generic;
using Valnonex.UEMConsole.Domain.Models.RolloutProgress;

namespace Valnonex.UEMConsole.Contracts.Services.ServiceStore.RolloutProgress
{
    /// <summary>
    /// Progress of each device within each assignment group.
    /// </summary>
    public interface IServiceStoreDeviceRolloutProgressPerAssignmentGroupService
    {
        void Calculate();

        void CalculateByGroups(IEnumerable<Guid> groupObjIds);

        IEnumerable<UEMRolloutProgressPerAssignmentGroupDomain> Get();

        IEnumerable<UEMRolloutProgressPerAssignmentGroupDomain> GetByGroups(IEnumerable<Guid> groupObjIds);

        void Clean();
    }

    /// <summary>
    /// Progress of each software within each assignment group.
    /// </summary>
    public interface IServiceStoreObjectRolloutProgressPerAssignmentGroupService
    {
        void Calculate();

        void CalculateByGroups(IEnumerable<Guid> groupObjIds);

        IEnumerable<UEMRolloutProgressPerAssignmentGroupDomain> Get();

        IEnumerable<UEMRolloutProgressPerAssignmentGroupDomain> GetByGroups(IEnumerable<Guid> groupObjIds);

        void Clean();
    }

    /// <summary>
    /// Per-group summaries of the device progress.
    /// </summary>
    public interface IServiceStoreGroupRolloutProgressGeneralService
    {
        void Calculate();

        void Calculate(IEnumerable<Guid> groupObjIds);

        IEnumerable<UEMGroupRolloutProgressGeneralDomain> Get();

        void Clean();
    }

    /// <summary>
    /// Progress of each software over all active groups.
    /// </summary>
    public interface IServiceStoreObjectRolloutProgressGeneralService
    {
        void Calculate();

        void Calculate(IEnumerable<Guid> serviceObjIds);

        IEnumerable<UEMObjectRolloutProgressGeneralDomain> Get();

        IEnumerable<UEMObjectRolloutProgressGeneralDomain> Get(IEnumerable<Guid> serviceObjIds);

        void Clean();
    }

    /// <summary>
    /// Progress of each device over all active groups.
    /// </summary>
    public interface IServiceStoreDeviceRolloutProgressGeneralService
    {
        void Calculate();

        void Calculate(IEnumerable<Guid> deviceObjIds);

        IEnumerable<UEMDeviceRolloutProgressGeneralDomain> Get();

        IEnumerable<UEMDeviceRolloutProgressGeneralDomain> Get(IEnumerable<Guid> deviceObjIds);

        void Clean();
    }
}
